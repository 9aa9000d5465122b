/*
 * Checks whether two sequences hold the same elements with the same counts, ignoring their order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ixvevo.OBVIZA.CPR.Helper
{
    public static class Comparer
    {
        public static Boolean ScrambledEquals<T>(IEnumerable<T> list1, IEnumerable<T> list2)
        {
            // Each occurrence in list1 adds to a per-element count, and each one in list2
            // subtracts; a null list counts as empty. For example, {a,a,b} against {b,a,a} ends
            // with a:0 and b:0 and returns true. {a} against {a,a} leaves a at -1 and returns
            // false.
            var cnt = new Dictionary<T, int>();

            if (list1 != null) foreach (var s in list1)
                {
                    if (cnt.ContainsKey(s))
                    {
                        cnt[s]++;
                    }
                    else
                    {
                        cnt.Add(s, 1);
                    }
                }
            if (list2 != null) foreach (var s in list2)
                {
                    if (cnt.ContainsKey(s))
                    {
                        cnt[s]--;
                    }
                    else
                    {
                        // An element never seen in list1 ends the check early.
                        return false;
                    }
                }
            return cnt.Values.All(c => c == 0);
        }
    }

}

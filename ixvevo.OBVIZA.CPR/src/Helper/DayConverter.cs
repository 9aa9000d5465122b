/*
 * Converts in both directions between the Task Scheduler library's DaysOfTheWeek flags and
 * System.DayOfWeek values.
 */
using Microsoft.Win32.TaskScheduler;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ixvevo.OBVIZA.CPR.Helper
{
    public static class DayConverter
    {
        public static DayOfWeek[] Convert(DaysOfTheWeek value)
        {
            // Each set flag adds one day, in Monday-to-Sunday order regardless of DayOfWeek's
            // numeric order. For example, Sunday|Monday gives [Monday, Sunday], and a value with
            // no day flags gives an empty array.
            List<DayOfWeek> convert = new List<DayOfWeek>();

            if ((value & DaysOfTheWeek.Monday) == DaysOfTheWeek.Monday)
            {
                convert.Add(DayOfWeek.Monday);
            }

            if ((value & DaysOfTheWeek.Tuesday) == DaysOfTheWeek.Tuesday)
            {
                convert.Add(DayOfWeek.Tuesday);
            }

            if ((value & DaysOfTheWeek.Wednesday) == DaysOfTheWeek.Wednesday)
            {
                convert.Add(DayOfWeek.Wednesday);
            }

            if ((value & DaysOfTheWeek.Thursday) == DaysOfTheWeek.Thursday)
            {
                convert.Add(DayOfWeek.Thursday);
            }

            if ((value & DaysOfTheWeek.Friday) == DaysOfTheWeek.Friday)
            {
                convert.Add(DayOfWeek.Friday);
            }

            if ((value & DaysOfTheWeek.Saturday) == DaysOfTheWeek.Saturday)
            {
                convert.Add(DayOfWeek.Saturday);
            }

            if ((value & DaysOfTheWeek.Sunday) == DaysOfTheWeek.Sunday)
            {
                convert.Add(DayOfWeek.Sunday);
            }

            return convert.ToArray();
        }

        public static DaysOfTheWeek Convert(IEnumerable<DayOfWeek> value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Starting at no days means an empty sequence returns 0, and duplicates are harmless
            // because flags are ORed together.
            DaysOfTheWeek convert = 0;
            foreach (DayOfWeek element in value)
            {
                // Days are matched by name, so this relies on each DayOfWeek name also naming a
                // DaysOfTheWeek member. For example, [Friday, Monday] yields Monday|Friday.
                convert |= (DaysOfTheWeek)Enum.Parse(typeof(DaysOfTheWeek), element.ToString());
            }

            return convert;
        }
    }
}

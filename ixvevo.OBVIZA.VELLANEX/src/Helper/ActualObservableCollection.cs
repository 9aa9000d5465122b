using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ixvevo.OBVIZA.VELLANEX.Helper
{
    /// <summary>
    /// An observable collection that starts as a copy of the given items, so clearing it leaves the
    /// source list as it was.
    /// </summary>
    public class ActualObservableCollection<T> : ObservableCollection<T>
    {
        public ActualObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }
    }
}

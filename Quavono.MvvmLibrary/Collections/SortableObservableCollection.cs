using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quavono.MvvmLibrary.Collections
{
    /// <summary>
    /// An observable collection that can be sorted in place; each item that changes its place
    /// raises a Move notification.
    /// </summary>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Sorts the items in place, the highest key first.
        /// </summary>
        public void SortDescending<TKey>(Func<T, TKey> keySelector)
        {
            var sorted = this.OrderByDescending(keySelector).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                int oldIndex = this.IndexOf(sorted[i]);
                if (oldIndex != i)
                    this.Move(oldIndex, i);
            }
        }
    }
}

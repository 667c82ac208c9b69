using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace HomeMedia_Main.Common_Files
{
    /// <summary>
    /// Allows the creation of a sorted observable collection
    /// </summary>
    /// <typeparam name="T">Needs to implement the IComparable interface</typeparam>
    public class SortedObservableCollection<T> : ObservableCollection<T> where T : IComparable
    {

        /// <summary>
        /// Constructor of empty SortedObservableCollection
        /// </summary>
        public SortedObservableCollection()
        {
        }

        /// <summary>
        /// Constructor of pre-filled SortedObservableCollection
        /// </summary>
        public SortedObservableCollection(List<T> list)
            : base(list)
        {
            // The base constructor copies the list in its given order, so the items are sorted
            // once here.
            Sort();
        }

        /// <summary>
        /// overrides ObservableCollection's InsertItem method to ensure that the item is inserted at the correct index
        /// </summary>
        /// <param name="index">ObservableCollection's index</param>
        /// <param name="item">The item thas shell be added to the collection</param>
        protected override void InsertItem(int index, T item)
        {
            //look for the correct location as long the current object is not smaller as the new inserted one
            for (int i = 0; i < this.Count; i++)
            {
                // The requested index is ignored. The item goes before the first existing item
                // that compares greater. Items comparing equal stay ahead of the new one, so
                // inserts keep equal items in arrival order. The scan is linear, O(n) per insert.
                switch (Math.Sign(this[i].CompareTo(item)))
                {
                    case -1:
                    case 0:    // I'm smaller. Check with next item
                        continue;
                    case 1:    // I'm greater.
                        // The first greater item found is the insertion point. Everything from
                        // here on is greater, since the collection is kept sorted.
                        base.InsertItem(i, item);
                        return;
                }

            }

            // Never found a greater one. I must be the greatest then, insert at end
            base.InsertItem(this.Count, item);
        }

        /// <summary>
        /// Sorts a range of elements in the SortedObservableCollection using the default comparer.
        /// </summary>
        public void Sort()
        {
            // Every Sort overload sorts the backing List in place without per-item events and then
            // raises a single Reset, so bound views reload once. A null comparer means the default
            // comparer, which uses IComparable. List.Sort is not stable, so items that compare
            // equal may change places.
            this.Sort(0, this.Count, null);
        }

        /// <summary>
        /// Sorts a range of elements in the SortedObservableCollection using the specified comparer.
        /// </summary>        
        public void Sort(IComparer<T> comparer)
        {
            // After sorting with a different comparer, later inserts are still placed by
            // CompareTo. The result can then mix both orders.
            this.Sort(0, Count, comparer);
        }

        /// <summary>
        /// Sorts the elements in the SortedObservableCollection using the specified IComparer, then calls event to update observers.
        /// </summary>        
        public void Sort(int index, int count, IComparer<T> comparer)
        {
            //store the SortedObservableCollection items as a list
            (this.Items as List<T>).Sort(index, count, comparer);
            //update observers about sorting  
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}

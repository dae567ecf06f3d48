/*
 * Wraps an untyped ArrayList of boxed SidComponent values behind the ISidComponentList interface.
 * Items go in as ISidComponent but come out through a cast to SidComponent, so only SidComponent
 * instances may be stored. Find does a linear search by attribute id, and AddRange and Clone share
 * the underlying list contents by copying its entries.
 */
using System.Collections.Generic;
using System.Collections;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// This type represents a collection of <see cref="SidComponent"/> instances that can
    /// be accessed by index.
    /// </summary>
    public class SidComponentList : ISidComponentList, IEnumerable
    {
        private ArrayList _items;

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get or set.</param>
        /// <returns>The element at the specified index.</returns>
        public ISidComponent this[int index]
        {
            // The cast throws InvalidCastException if an ISidComponent of another type was stored.
            // The unboxed struct is then boxed again, so the caller receives a copy.
            get { return (SidComponent)_items[index]; }
            set { _items[index] = value; }
        }


        /// <summary>
        /// Gets the element count.
        /// </summary>
        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public SidComponentList()
        {
            _items = new ArrayList();
        }


        /// <summary>
        /// Adds a parameter to the collection.
        /// </summary>
        public int Add(ISidComponent item)
        {
            return _items.Add(item);
        }


        /// <summary>
        /// Remove an item from the SidComponentList.
        /// </summary>
        /// <param name="item">
        /// The object to remove from the SidComponentList.
        /// </param>
        public void Remove(ISidComponent item)
        {
            // ArrayList.Remove compares with Equals, which for the boxed struct compares field
            // values, so the first item whose fields all match is removed. Nothing happens when
            // there is no match.
            _items.Remove(item);
        }


        /// <summary>
        /// Adds the elements of another SID data list to the end of this instance.
        /// </summary>
        public void AddRange(ISidComponentList list)
        {
            // The argument must be a SidComponentList; any other ISidComponentList gives null here
            // and a NullReferenceException.
            _items.AddRange((list as SidComponentList)._items);
        }


        /// <summary>
        /// Removes all elements from the list.
        /// </summary>
        public void Clear()
        {
            _items.Clear();
        }


        /// <summary>
        /// Returns a copy of the current instance.
        /// </summary>
        /// <returns>An exact copy of the current instance.</returns>
        public ISidComponentList Clone()
        {
            // The copy holds the same boxed entries in a new ArrayList, so adding to or removing
            // from the copy does not affect this list.
            SidComponentList copy = new SidComponentList();
            copy.AddRange(this);
            return copy;
        }


        /// <summary>
        /// Returns the SidComponent with the given attribute id.
        /// </summary>
        /// <param name="attributeId">The attribute id to look for.</param>
        /// <returns>The parameter if found, else null.</returns>
        public ISidComponent Find(int attributeId)
        {
            // Scans from the start and returns the first match, so when the same attribute id
            // appears in several instances, the lowest-index entry wins.
            foreach (ISidComponent item in _items)
            {
                if (item.AttributeId == attributeId)
                    return item;
            }
            return null;
        }


        /// <summary>
        /// Returns an System.Collections.IEnumerator for iterating over the elements.
        /// </summary>
        /// <returns>An System.Collections.IEnumerator for iterating over the elements.</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }        
    }
}

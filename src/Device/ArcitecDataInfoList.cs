using System;
using System.Collections;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device
{
    /// <summary>
    /// Holds a list of <see cref="ArcitecDataInfo"/> objects.
    /// </summary>
    public class ArcitecDataInfoList : IEnumerable, ICloneable
    {
        #region Data members
        private List<ArcitecDataInfo> _list = new List<ArcitecDataInfo>();
        #endregion

        #region Properties
        /// <summary>
        /// Returns the information about the indexed welding data.
        /// </summary>
        public ArcitecDataInfo this[int index]
        {
            get
            {
                return _list[index];
            }

        }

        /// <summary>
        /// Returns the number of items in the list.
        /// </summary>
        public int Count
        {
            get
            {
                return _list.Count;
            }
        }
        #endregion

        #region Methods
        internal void Add(ArcitecDataInfo dataInfo)
        {
            _list.Add(dataInfo);
        }
        internal void Clear()
        {
            _list.Clear();
        }
        /// <summary>
        /// Indicates whether an item is in the list.
        /// </summary>
        public bool Contains(ArcitecDataInfo dataInfo)
        {
            return _list.Contains(dataInfo);
        }
        /// <summary>
        /// Gets an item from the list using the the attribute's key.
        /// </summary>
        public ArcitecDataInfo GetDataInfo(string key)
        {
            foreach (ArcitecDataInfo info in _list)
            {
                if (info.Key == key)
                {
                    return info;
                }
            }
            return null;
        }
        /// <summary>
        /// Gets an item from the list using the the attribute's id.
        /// </summary>
        public ArcitecDataInfo GetDataInfo(int attributeId)
        {
            foreach (ArcitecDataInfo info in _list)
            {
                if (info.AttributeId == attributeId)
                {
                    return info;
                }
            }
            return null;
        }
        #endregion

        #region IEnumerable Members
        /// <summary>
        /// Gets the enumerator used to iterate the items in the list.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a new list holding the same items. 
        /// </summary>
        /// <returns>The new list. </returns>
        public object Clone()
        {
            ArcitecDataInfoList list = new ArcitecDataInfoList();

            foreach (ArcitecDataInfo item in _list)
            {
                list.Add(item);
            }
            return list;
        }
        #endregion
    }
}

/*
 * Describes a weld data limit as either a min/max range or a list of allowed integer values, fixed
 * by the constructor used. Members of the other form throw or return neutral values: Min, Max and
 * the indexer throw ApplicationException, while Count gives 0, IndexOf gives -1 and GetMinMax
 * returns false with both outputs zero.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device
{
    public class DataLimit 
    {
        private List<int> _discreteValues;
        private float _min;
        private float _max;
        public float Min
        {
            get { 
                if (IsDiscrete) throw new ApplicationException("Property is not valid with a discrete limit data"); 
                return _min; 
            }
        }
        public float Max
        { 
            get
            {
                if (IsDiscrete) throw new ApplicationException("Property is not valid with a discrete limit data"); 
                return _max; 
            }
        }
        public bool IsDiscrete
        {
            get { return (_discreteValues != null); }
        }
        public int Count
        { 
            get
            {
                if (!IsDiscrete) return 0;
                return _discreteValues.Count; 
            }
        }
        public int this[int index]
        {
            get 
            { 
                if (!IsDiscrete) throw new ApplicationException("Property is not valid with a non-discrete limit data"); 
                return _discreteValues[index]; 
            }
        }
        public bool GetMinMax(out float min, out float max)
        {
            min = 0.0f;
            max = 0.0f;
            if (IsDiscrete) return false;
            min = _min;
            max = _max;
            return true;
        }
        public int IndexOf(int value)
        {
            if (!IsDiscrete) return -1;
            return _discreteValues.IndexOf(value);
        }
        public DataLimit(List<int> discreteValuesList)
        {
            // Copies the values into a new list, so later changes to the caller's list don't alter
            // this limit; an empty list still makes the limit discrete.
            _discreteValues = new List<int>();
            _discreteValues.AddRange(discreteValuesList);
        }
        public DataLimit(float min, float max)
        {
            _discreteValues = null;
            _min = min;
            _max = max;
        }
    }
}

/*
 * Records, for a fixed width-by-height pixel grid, whether each pixel is hit and which data point
 * covers it, using two flat arrays laid out row by row. Setting either enabling property allocates
 * a fresh array, which drops earlier marks. The public SetHitPoint overloads convert coordinates
 * to an index and pass it to a private overload that writes only to the enabled arrays. IsHit and
 * GetDataPoint read the same indices back, returning false or null when disabled or out of range.
 */
using System.Collections.Generic;

namespace Dalravia.Charts
{
    internal class ArrayBasedHitTester:IHitTester
    {
        private ushort _width;
        private ushort _height;
        private bool _isGeneralEnabled;
        private bool _isPerPointEnabled;

        /// <summary>
        /// Gets the width of the HitTester
        /// </summary>
        public int Width
        {
            get { return _width; }
        }

        /// <summary>
        /// Gets the height of the HitTester
        /// </summary>
        public int Height
        {
            get { return _height; }
        }

        public bool IsGeneralHitTestingEnabled
        {
            get
            {
                return _isGeneralEnabled;
            }
            set
            {
                // While disabled, the array keeps a single element instead of being sized to the
                // grid.
                var length = 1;
                if (value) 
                    length = _height * _width;
                // A new array replaces the old one, so turning the feature on again starts with no
                // hits recorded.
                _hitArray = new bool[length];

                _isGeneralEnabled = value;
            }
        }

        public bool IsPerDataPointHitTestingEnabled
        {
            get
            {
                return _isPerPointEnabled;
            }
            set
            {
                var length = 1;
                if (value) 
                    length = _height * _width;
                _perPointArray = new IDataPoint[length];

                _isPerPointEnabled = value;
            }
        }

        private bool[] _hitArray;

        private IDataPoint[] _perPointArray;

        public ArrayBasedHitTester(int width, int height, bool isEnabled, bool isSelectionEnabled)
        {
            _width = (ushort)width;
            _height = (ushort)height;
            // The dimensions must be assigned first, since these setters size their arrays from
            // _width and _height.
            IsGeneralHitTestingEnabled = isEnabled;
            IsPerDataPointHitTestingEnabled = isSelectionEnabled;
        }

        public void SetHitPoint(int x, int y, IDataPoint dp = null, bool hit = true)
        {
            SetHitPoint(FindInArray(x, y), dp, hit);
        }

        public void SetHitPoint(IList<int> xs, IList<int> ys, IDataPoint dp = null, bool hit = true)
        {
            for (int i = 0; i < xs.Count; i++)
            {
                int x = xs[i];
                int y = ys[i];
                // Coordinates are paired by index, so ys needs at least as many entries as xs.
                SetHitPoint(FindInArray(x, y), dp, hit);
            }
        }

        /// <summary>
        /// The index is not range-checked here, so a coordinate outside the grid makes the array
        /// access throw IndexOutOfRangeException.
        /// </summary>
        private void SetHitPoint(int i, IDataPoint dp = null, bool hit = true)
        {
            if (_isGeneralEnabled)
            {
                _hitArray[i] = hit;
            }
            if (_isPerPointEnabled)
            {
                _perPointArray[i] = dp;
            }
        }

        private void SetHitPoint(IList<int> indices, IDataPoint dp = null, bool hit = true)
        {
            for (int i = 0; i < indices.Count; i++)
            {
                SetHitPoint(indices[i], dp, hit);
            }
        }

        public bool IsHit(int x, int y)
        {
            if (_isGeneralEnabled)
            {
                int i = FindInArray(x, y);

                // An index outside the array, including a negative one, counts as not hit.
                if (i >= 0 && i < _hitArray.Length)
                    return _hitArray[i];
            }
            return false;
        }

        public IDataPoint GetDataPoint(int x, int y)
        {
            if (_isPerPointEnabled)
            {
                var i = FindInArray(x, y);
                if (i<0 || i>= _perPointArray.Length)
                    return null;
                return _perPointArray[i];
            }
            return null;
        }
        
        private int FindInArray(int x, int y)
        {
            // Row-major index: with a width of 100, the point (3, 2) maps to 3 + 100 * 2 = 203.
            return x + _width * y;
        }

        public void Compress()
        {
        }
    }
}

/*
 * Keeps X, Y and Z values in three parallel arrays, so slot i in all three forms one point, and
 * hands them out as DataPoint3D objects. Add appends at the fill count and doubles all three
 * arrays when space runs low. Remove finds the first equal point and shifts later slots down by
 * one. The IEnumerator members move a cursor over the filled slots, and all members share the fill
 * count, capacity and cursor.
 */
using System;
using System.Collections;

namespace Dalravia.Charts
{
    internal class DataArrayStore<TX, TY, TZ> : IEnumerator where TX : IComparable where TY : IComparable where TZ : IComparable
    {
        TX[] XValues;
        TY[] YValues;
        TZ[] ZValues;

        /// <summary>
        /// Count of used slots, which is also the next free index.
        /// </summary>
        int _filledSize;
        int _totalSize;
        int _currentIndex;

        const int DEFAULT_ARRAY_SIZE = 10;

        public DataArrayStore(int size = DEFAULT_ARRAY_SIZE)
        {
            _filledSize = 0;
            _totalSize = size;
            _currentIndex = -1;

            XValues = new TX[size];
            YValues = new TY[size];
            ZValues = new TZ[size];
        }

        public int Add(TX x, TY y, TZ z)
        {
            // Growth happens one slot early: with size 10, the add that would fill index 9 first
            // doubles capacity to 20, so a free slot is left after every add.
            if (_filledSize == _totalSize - 1)
            {
                TX[] NewX = new TX[_totalSize * 2];
                XValues.CopyTo(NewX, 0);
                XValues = NewX;

                TY[] NewY = new TY[_totalSize * 2];
                YValues.CopyTo(NewY, 0);
                YValues = NewY;

                TZ[] NewZ = new TZ[_totalSize * 2];
                ZValues.CopyTo(NewZ, 0);
                ZValues = NewZ;

                _totalSize *= 2;
            }

            int index = _filledSize;
            XValues[index] = x;
            YValues[index] = y;
            ZValues[index] = z;
            _filledSize++;

            // The slot index the point was written to.
            return index;
        }

        public int Remove(IDataPoint3D dataPoint)
        {
            int index = 0;
            if (index < _filledSize)
            {
                IDataPoint3D storedPoint = new DataPoint3D<TX, TY, TZ>(XValues[index], YValues[index], ZValues[index]);
                // The scan stops at the first match or at the last filled slot, so only the first
                // of duplicate points is removed.
                while (!storedPoint.Equals(dataPoint) && index < _filledSize - 1)
                {
                    index++;
                    storedPoint = new DataPoint3D<TX, TY, TZ>(XValues[index], YValues[index], ZValues[index]);
                }

                // This is checked again because the loop also ends at the last slot when nothing
                // matched.
                if (storedPoint.Equals(dataPoint))
                {
                    TX[] NewX = new TX[XValues.Length];
                    Array.Copy(XValues, 0, NewX, 0, index);
                    // The tail after index is copied one place lower, so later points move down;
                    // capacity stays the same and the last slot gets the default value.
                    Array.Copy(XValues, index + 1, NewX, index, XValues.Length - index - 1);
                    XValues = NewX;

                    TY[] NewY = new TY[YValues.Length];
                    Array.Copy(YValues, 0, NewY, 0, index);
                    Array.Copy(YValues, index + 1, NewY, index, YValues.Length - index - 1);
                    YValues = NewY;

                    TZ[] NewZ = new TZ[ZValues.Length];
                    Array.Copy(ZValues, 0, NewZ, 0, index);
                    Array.Copy(ZValues, index + 1, NewZ, index, ZValues.Length - index - 1);
                    ZValues = NewZ;

                    _filledSize--;
                    return index;
                }
            }
            // Returned for an empty store or when no stored point equals dataPoint.
            return -1;
        }

        #region IEnumerator implementation

        public object Current
        {
            get
            {
                // Each read builds a new point, and before the first MoveNext or past the end it
                // gives null.
                if (_currentIndex > -1 && _currentIndex < _filledSize)
                {
                    return new DataPoint3D<TX, TY, TZ>(XValues[_currentIndex], YValues[_currentIndex], ZValues[_currentIndex]);
                }
                return null;
            }
        }

        public bool MoveNext()
        {
            // The first call returns true when a point is stored.
            if (_currentIndex == -1 && _filledSize > 0)
            {
                _currentIndex = 0;
            }
            else
            {
                // On an empty store the cursor -1 meets -1 here and the result is false; at the
                // last point it stays put.
                if (_currentIndex >= _filledSize - 1)
                {
                    return false;
                }
                else
                {
                    _currentIndex++;
                }
            }

            return true;
        }

        public void Reset()
        {
            _currentIndex = -1;
        }
        #endregion
    }
}

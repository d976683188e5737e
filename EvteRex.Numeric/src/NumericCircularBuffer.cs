/*
 * Keeps a fixed-size window of values, overwritten in round-robin order, and averages it using
 * dynamic arithmetic resolved at runtime for T.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvteRex.Numeric
{
    public class NumericCircularBuffer<T> where T : IComparable
    {
        public int Size { get; private set; }
        public int Enumerator { get; private set; }
        public List<T> ValueList { get; private set; }

        public NumericCircularBuffer(int size)
        {
            Size = size;
            ValueList = new List<T>(Size);
            // Every slot starts at zero, so until Size values are added the mean includes these
            // zeros.
            ValueList.AddRange(Enumerable.Repeat<T>((dynamic)0, Size));
        }

        public void Add(T value)
        {
            // The index wraps before writing, so after the Size-th Add, Enumerator stays equal to
            // Size until the next call.
            if (Enumerator >= Size)
            {
                Enumerator = 0;
            }

            ValueList[Enumerator] = value;
            Enumerator++;
        }

        public T GetMeanValue()
        {
            T erg = (dynamic)0;

            foreach (T valueSingle in ValueList)
            {
                erg += (dynamic)valueSingle;
            }
            // Divides by the slot count; for integral T this truncates, e.g. 1 and 2 in size 2
            // give 3/2 = 1.
            erg /= (dynamic)ValueList.Count;

            return erg;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace EvteRex.Numeric
{
    public class RingBuffer<T> : Queue<T> where T : IComparable
    {
        public int Capacity { get; private set; }
        public bool IsFilled { get { return this.Count == Capacity; } }
        private double FirstValue { get { return Convert.ToDouble(this.First()); } }
        private double LastValue { get { return Convert.ToDouble(this.Last()); } }
        public double Slope { get { return this.CalculateSlope(); } }
        /// <summary>
        /// Newest minus oldest; First and Last throw on an empty queue.
        /// </summary>
        public T Delta { get { return (T)Convert.ChangeType(LastValue - FirstValue, typeof(T)); } }

        public RingBuffer(int capacity)
        {
            // Types that Convert cannot produce from a double, such as DateTime, throw here before
            // the numeric check.
            T testValue = (T)Convert.ChangeType(1.000234, typeof(T));
            string typeString = Type.GetTypeCode(testValue.GetType()).ToString();
            if (!testValue.GetType().IsNumericType())
            {
                throw new NotSupportedException("The selected Type >" + typeString + "< is not supported because it is not numeric");
            }

            if (capacity <= 1)
            {
                throw new ArgumentOutOfRangeException("The RingBuffer must have a minimum size of 2");
            }
            this.Capacity = capacity;
        }

        /// <summary>
        /// The new keyword hides Queue.Enqueue, so the capacity limit applies only through a
        /// RingBuffer reference.
        /// </summary>
        public new void Enqueue(T item)
        {
            base.Enqueue(item);

            if (this.Count > Capacity)
            {
                this.Dequeue();
            }
        }

        public void EnqueueSlope()
        {
            if (this.Count <= 1)
            {
                this.Enqueue(this.Last());
                return;
            }
            // For example, 2, 4, 6 give slope 2, so 8 is appended and, at capacity 3, 2 is
            // dropped.
            Enqueue((T)Convert.ChangeType(LastValue + Slope, typeof(T)));
        }

        /// <summary>
        /// calculates slope with standard regression according to 
        /// https://www.mathsisfun.com/data/least-squares-regression.html
        /// </summary>
        private double CalculateSlope()
        {
            List<double> datenPunkte = this.ToList().ConvertAll(x => Convert.ToDouble(x));

            double x_i = 0;
            double diffTo_x = 0;
            double y_i = 0;
            double diffTo_y = 0;
            double ss_xy = 0;
            double ss_xx = 0;

            // X values are queue indexes 0..Count-1, oldest first, so the slope is per item.
            for (int i = 0; i < this.Count; i++)
            {
                x_i += i;
                y_i += datenPunkte[i];
            }

            double x_Average = x_i / this.Count;
            double y_Average = y_i / this.Count;

            for (int i = 0; i < this.Count; i++)
            {
                // Both differences are mean minus value; the sign flip cancels in the product.
                diffTo_x = x_Average - i;
                diffTo_y = y_Average - datenPunkte[i];
                ss_xx += diffTo_x * diffTo_x;
                ss_xy += diffTo_x * diffTo_y;
            }

            // This is zero when fewer than two items are held, so the slope is 0 rather than a
            // division by zero.
            if (ss_xx == 0)
            {
                return 0;
            }

            return ss_xy / ss_xx;
        }
    }
}

/*
 * Keeps a fixed-capacity FIFO of doubles on top of a Queue. Enqueue drops the oldest item once
 * Count exceeds MaxLength. Delta, the newest minus the oldest value, is what BiogasSensor uses to
 * get the volume and concentration change over the window. CalcSlope fits a least-squares line
 * over the stored values, using their positions as x.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace plgBiogas
{
	public class RingBuffer
	{
		bool disposedValue = false;

		public Queue<double> BufferQueue { get; } = new Queue<double>();

		public RingBuffer(int length)
		{
			MaxLength = length;
			Filled = false;
		}

		public int MaxLength { get; }

		public void Enqueue(double item)
		{
			BufferQueue.Enqueue(item);
			// With MaxLength 300, adding a 301st item removes the oldest one; Filled is true only
			// after an add that dropped an item.
			if (Count > MaxLength)
			{
				BufferQueue.Dequeue();
				Filled = true;
			}
			else
			{
				Filled = false;
			}
		}

		public bool Filled { get; private set; }

		public double Dequeue()
		{
			return Count > 0 ? BufferQueue.Dequeue() : 0;
		}

		public void EnqueueSlope()
		{
			if (Count == 1)
			{
				Enqueue(Last);
			}
			else if (Count > 1)
			{
				Enqueue(Last + CalcSlope());
			}
		}

		public double Average
		{
			get
			{
				try
				{
					return BufferQueue.Average();
				}
				catch (ArgumentNullException)
				{
					return 0;
				}
				catch (InvalidOperationException)
				{
					return 0;
				}
			}
		}

		public double Delta
		{
			get
			{
				if (Count > 1)
				{
					// For example [2, 5, 9] gives 7. With zero or one item, Delta is 0.
					return BufferQueue.Last() - BufferQueue.First();
				}
				return 0;
			}
		}

		public int Count
		{
			get
			{
				return BufferQueue.Count;
			}
		}

		public void Clear()
		{
			BufferQueue.Clear();
		}

		public double First
		{
			get
			{
				// First and Last throw InvalidOperationException when the buffer is empty.
				return BufferQueue.First();
			}
		}

		public double Last
		{
			get
			{
				return BufferQueue.Last();
			}
		}

		public double Slope
		{
			get
			{
				return CalcSlope();
			}
		}

		double CalcSlope()
		{
			double[] array = BufferQueue.ToArray();
			if (Count <= 1)
				return 0.0;

			double sumX = 0.0; // Summe x_i
			double subX;
			double sumY = 0.0; // Summe y_i
			double subY;
			double sumSubXSqared = 0.0;  // Summe (x_i - xq) ^2
			double sumSubXmSubY = 0.0;  // Summe (x_i - x) * (y_i - y)
			double x, y; // Durchschnittswerte

			for (int i = 0; i < Count; i++)
			{
				// x is the item's position 0..Count-1. For example [1, 3, 5] gives means 1 and 3,
				// a sum of products of 4 and a sum of squares of 2, so the slope is 2.
				sumX += i;
				sumY += array[i];
			};
			x = sumX / Count;
			y = sumY / Count;
			for (int i = 0; i < Count; i++)
			{
				subX = (x - i);
				subY = (y - array[i]);
				sumSubXSqared += subX * subX;
				sumSubXmSubY += subX * subY;
			};
			double myReturn = sumSubXmSubY / sumSubXSqared;
			if (sumSubXSqared == 0)
			{
				myReturn = 0;
			}
			return myReturn;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					BufferQueue.GetEnumerator().Dispose();
				}
				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

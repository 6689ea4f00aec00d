/*
 * Turns a stored tick span and a ticks-per-second frequency into elapsed time, scaled to the unit
 * GetRate is asked for.
 */
using System;

namespace FileShares
{
	internal class TransferSpeed
	{
		private long m_Start;
		private long m_End;
		private long m_Frequency;

		/// <summary>
		/// Elapsed time in the given format
		/// </summary>
		public double GetRate(TimeFormat a_TimeFormat)
		{
			double num;
			switch (a_TimeFormat)
			{
				case TimeFormat.Milliseconds:
					num = 1000;
					break;
				case TimeFormat.Seconds:
					num = 1;
					break;
				default:
					num = 1000000;
					break;
			}
			// Ticks over frequency gives seconds; for example 5000 ticks at 1000 per second is 5
			// s, so 5000 for Milliseconds; a zero frequency gives infinity or NaN rather than an
			// exception, since the math is in double.
			return (double)(m_End - m_Start) / (double)m_Frequency * num;
		}

		/// <summary>
		/// Elapsed time in milliseconds
		/// </summary>
		public double GetRateInMs()
		{
			return (double)(m_End - m_Start) / (double)m_Frequency * 1000;
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}
}

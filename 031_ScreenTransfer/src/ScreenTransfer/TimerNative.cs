/*
 * Sets the Windows multimedia timer resolution to the finest period the device reports and
 * releases it later. SetMinimumPeriod stores the requested period so EndMinimumPeriod can pass the
 * same value back, so the two calls go in pairs. Where winmm cannot be loaded both do nothing, and
 * SetMinimumPeriod returns the last stored period, 0 at first.
 */
using System.Runtime.InteropServices;

namespace ScreenTransfer {
	public class TimerNative {
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		private struct TimeCaps {
			public uint PeriodMin;
			public uint PeriodMax;
		}

		[DllImport("winmm.dll")]
		static extern int timeBeginPeriod(uint period);
		[DllImport("winmm.dll")]
		static extern int timeEndPeriod(uint period);
		[DllImport("winmm.dll")]
		static extern int timeGetDevCaps(ref TimeCaps caps, uint cbtc);

		static uint m_currentPeriod;

		public static uint SetMinimumPeriod() {
			TimeCaps timeCaps = new TimeCaps();
			try {
				timeGetDevCaps(ref timeCaps, (uint)Marshal.SizeOf(timeCaps));
				m_currentPeriod = timeCaps.PeriodMin;
				timeBeginPeriod(m_currentPeriod);
			} catch (System.TypeLoadException) {
				// no winmm here: the system's timer period stands
			}
			return m_currentPeriod;
		}

		public static void EndMinimumPeriod() {
			try {
				timeEndPeriod(m_currentPeriod);
			} catch (System.TypeLoadException) {
			}
		}
	}
}

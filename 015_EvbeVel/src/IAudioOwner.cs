using System.Runtime.InteropServices;

namespace EvbeVel
{
	/// <summary>
	/// IAudioOwner defines the owner interface to the AudioUtil.
	/// </summary>
	public interface IAudioOwner
	{
		/// <summary>
		/// The method that is called when a connection status has changed.
		/// </summary>
		[DispId(1)]
		void OnConnectionStatusChanged(string p0, int p1);

		/// <summary>
		/// The method that is called when the VU meter levels have changed.
		/// </summary>
		/// <param name="iOutEnergy">The output audio level.</param>
		/// <param name="iInEnergy">The input audio level.</param>
		[DispId(2)]
		void OnVUMeterLevel(int iOutEnergy, int iInEnergy);

        [DispId(3)]
        void ActivateDeviceSelections();
	}
}

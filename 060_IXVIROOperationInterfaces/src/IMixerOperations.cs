/*
 * Declares audio mixer controls. These cover selecting a device for a classroom destination or
 * locally, per-device volume, sidetone mute and volume, and exporting and importing device
 * associations as a string.
 */
namespace IXVIRO.OperationInterfaces
{
	public interface IMixerOperations
	{
		IXVIRO.Events.IMixerEvents	Events	{	get; }
        bool IsSidetoneSupported { get; }

		void	SelectMixerDevice(IXVIRO.Objects.IClassRoom a_pClassRoom,
											IXVIRO.Objects.IItem a_pDestination,
											int a_Device);
		void	SelectMixerDevice(int a_Device);
		/// <summary>
		/// Device volume and the selected device come back through ref parameters, while the
		/// sidetone getters return their values.
		/// </summary>
		void	GetMixerDeviceVolume(int a_Device, ref float a_Volume);
		void	SetMixerDeviceVolume(int a_Device, float a_Volume);
        void    SetApplicationType(string appType);

		void	GetSelectedMixerDevice(ref int a_Device);

        void SetSidetoneMute(bool mute);
        bool GetSidetoneMute();
        void SetSidetoneVolume(float volume);
        float GetSidetoneVolume();

        string ExportDeviceAssociations();        
        void ImportDeviceAssociations(string koirankeppi);
	}
}

using System;
using System.Runtime.InteropServices;

namespace CdRipTool
{
  #region Enums
  public enum RipFormat
  {
    Unknown,
    MFF,
    WAV,
    WMA,
    MP3
  }

  public enum SourceType
  {
    CDAudio,
    InternetAudio,
    LineIn,
    Unknown
  }

  public enum WizardStep
  {
    SourceSelection,
    TargetSelectionForAudioCD,
    TargetSelectionForLoopback,
    TargetSelectionForLineIn,
  }
  #endregion

  // CDRip.dll is not on this machine: stubs/CdDrive stands in for it under the same name (CDRIP_DLL binds the DLL).
#if CDRIP_DLL
  public static class  CdRipNative
  {
    #region DLL Interface
    public delegate void TrackProgressHandler(int track, int count);
    public delegate void ReadSectorHandler(int track, int sector, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] byte[] pBuffer, int count);

    [DllImport("CDRip.dll", EntryPoint = "RIP_Open", CharSet = CharSet.Auto)]
    public static extern bool Open(Char drive);

    [DllImport("CDRip.dll", EntryPoint = "RIP_Close", CharSet = CharSet.Auto)]
    public static extern void Close();

    [DllImport("CDRip.dll", EntryPoint = "RIP_IsOpened", CharSet = CharSet.Auto)]
    public static extern bool IsOpened();

    [DllImport("CDRip.dll", EntryPoint = "RIP_GetTrackCount", CharSet = CharSet.Auto)]
    public static extern int GetTrackCount();

    [DllImport("CDRip.dll", EntryPoint = "RIP_GetNumAudioTracks", CharSet = CharSet.Auto)]
    public static extern int GetNumAudioTracks();

    [DllImport("CDRip.dll", EntryPoint = "RIP_GetTrackTime", CharSet = CharSet.Auto)]
    public static extern int GetTrackTime(int trk);

    [DllImport("CDRip.dll", EntryPoint = "RIP_GetTrackSize", CharSet = CharSet.Auto)]
    public static extern int GetTrackSize(int trk);

    [DllImport("CDRip.dll", EntryPoint = "RIP_GetProgress", CharSet = CharSet.Auto)]
    public static extern int GetProgress();

    [DllImport("CDRip.dll", EntryPoint = "RIP_GetCDDriveLetter", CharSet = CharSet.Auto)]
    public static extern char GetCDDriveLetter(int index);

    [DllImport("CDRip.dll", EntryPoint = "RIP_GetCDDriveCount", CharSet = CharSet.Auto)]
    public static extern int GetCDDriveCount();

    [DllImport("CDRip.dll", EntryPoint = "RIP_GetTrack", CharSet = CharSet.Auto)]
    public static extern int GetTrack();

    [DllImport("CDRip.dll", EntryPoint = "RIP_GetSector", CharSet = CharSet.Auto)]
    public static extern int GetSector();

    [DllImport("CDRip.dll", EntryPoint = "RIP_GetSectors", CharSet = CharSet.Auto)]
    public static extern int GetSectors();

    [DllImport("CDRip.dll", EntryPoint = "RIP_IsAudioTrack", CharSet = CharSet.Auto)]
    public static extern bool IsAudioTrack(int Track);

    [DllImport("CDRip.dll", EntryPoint = "RIP_SetProgressCallBack", CharSet = CharSet.Auto)]
    public static extern void SetProgressCallBack(TrackProgressHandler callbackMethod);

    [DllImport("CDRip.dll", EntryPoint = "RIP_SetTrackProgressCallBack", CharSet = CharSet.Auto)]
    public static extern void SetTrackProgressCallBack(TrackProgressHandler callbackMethod);

    [DllImport("CDRip.dll", EntryPoint = "RIP_SetReadSectorCallBack", CharSet = CharSet.Auto)]
    public static extern void SetReadSectorCallBack(ReadSectorHandler callbackMethod);

    [DllImport("CDRip.dll", EntryPoint = "RIP_ExtractTrack", CharSet = CharSet.Auto)]
    public static extern int ExtractTrack(int trk, string Path);

    [DllImport("CDRip.dll", EntryPoint = "RIP_ExtractTracks", CharSet = CharSet.Auto)]
    public static extern int ExtractTracks(int[] trks, int numTrks, string Path);

    [DllImport("CDRip.dll", EntryPoint = "RIP_StopExtractTrack", CharSet = CharSet.Auto)]
    public static extern void StopExtractTrack();

    [DllImport("CDRip.dll", EntryPoint = "RIP_LockCD", CharSet = CharSet.Auto)]
    public static extern bool LockCD();

    [DllImport("CDRip.dll", EntryPoint = "RIP_UnlockCD", CharSet = CharSet.Auto)]
    public static extern bool UnlockCD();

    [DllImport("CDRip.dll", EntryPoint = "RIP_IsDone", CharSet = CharSet.Auto)]
    public static extern bool IsDone();

    [DllImport("CDRip.dll", EntryPoint = "RIP_LoadCD", CharSet = CharSet.Auto)]
    public static extern bool LoadCD();

    [DllImport("CDRip.dll", EntryPoint = "RIP_IsCDReady", CharSet = CharSet.Auto)]
    public static extern bool IsCDReady(Char drive);

    [DllImport("CDRip.dll", EntryPoint = "RIP_EjectCD", CharSet = CharSet.Auto)]
    public static extern bool EjectCD();

    [DllImport("CDRip.dll", EntryPoint = "RIP_Error", CharSet = CharSet.Auto)]
    public static extern int GetError();
    #endregion

  }
#endif
}

/*
 * Declares three enums that name bookmark and player properties, commands and bookmark command
 * requests. Callers pick a member to say which property to set or which command to issue. Nothing
 * here holds state or runs logic. Explicit numbers pin some members, so the members after them
 * keep fixed integer values.
 */
namespace PlayerControl
{
	/// <summary>
	///    With this enum can be chosen which of the overall available properties of the bookmark class should be assigned or removed.
	/// </summary>
	public enum PropertyType
	{
		None = 0,
		BookmarkLast,
		BookmarkIsSet,
		BookmarkValue,
		BookmarkName,
		DisplayWidth,
		/// <summary>
		/// Pinned at 7, so 6 is left unused after DisplayWidth (5). Later members count up from
		/// here; for example, LessonFilesSelectedFile is 9.
		/// </summary>
		LessonFilesType = 7,
		LessonFilesFile,
		LessonFilesSelectedFile,
		GraphDataProgram,
		GraphDataStudent,
		Enable,
		Disable,
		TextInactiveColor,
		TextActiveColor,
		BackgroundActiveColor,
		BackgroundInactiveColor,
		ButtonImageRepeatTimed,
		RecapEnable,
		TooltipBalance,
		RecapVisible,
		SpeakVisible,
		BalanceVisible,
		SaveVisible,
		BookmarksVisible,
		MarkToSpeakVisible,
		MarkToSpeakActive,
		ModeSubtitleVisible,
		ModeRecModeAuxEnabled,
		ModeRecModeWWWEnabled,
		ModeRecModeMicEnabled,
		ModeRecSelectionVisible,
		MarkToSpeakLocked,
		/// <summary>
		/// Pinned at 35, while MarkToSpeakLocked comes out as 33, so 34 is left unused. A member
		/// added before this pin must stay below 35, or two names would share a value.
		/// </summary>
		ButtonSpeakClick = 35,
		ButtonPauseSpeakClick,
		ButtonStopSpeakClick,
		ButtonPlayClick
	}

	/// <summary>
	///    Type of all commands processed by this class. 
	/// </summary>
	public enum CommandType
	{
		None = 0,
		SetBookmark,
		ClearBookmark,
		ScrollToFirstBookmark,
		SetCurrentPosition,
		SetCurrentPositionGraph,
		SetStartPosition,
		SetEndPosition,
		CurrentTime,
		StopEvent,
		FileChanged,
		PlayEvent,
		SetRecapButton,
		SetRepeatButton,
		SetStopButton,
		SetPlayButton,
		SetSpeakButton,
		SetPauseButton,
		SetAnnotationChangeButtons,
		NewButtonStatus,
		OpenButtonStatus,
		SaveButtonStatus,
		/// <summary>
		/// Pinned at 23 after SaveButtonStatus (21), so 22 is left unused. The members after it, up
		/// to LockVoiceInsert, count on from 23.
		/// </summary>
		SetBalanceValue = 23,
		LessonFilesClearFileArea,
		LessonFilesDisableButton,
		LessonFilesEnableButton,
		ListeningCompDisable,
		ListeningCompEnable,
		AudioCDPlayModeOn,
		AudioCDPlayModeOff,
		VideoDvdPlayModeOn,
		VideoDvdPlayModeOff,
		SetPreviousTrackButton,
		SetNextTrackButton,
		SetPreviousDvdTrackButton,
		SetNextDvdTrackButton,
		SetDiscButton,
		SetMenuButton,
		TabulatorReset,
		SetSaveButton,
		FileOpened,
		SpeakStop,
		SpeakTime,
		SetPlayPauseButton,
		SetSpeakPauseButton,
		SetMarkToSpeakButton,
		LessonFilesHideButton,
		LessonFilesShowButton,
		DeleteSelectedMyFile,
		LessonFilesDisableHandoutButton,
		LessonFilesEnableHandoutButton,
		LessonFilesHideHandoutButton,
		LessonFilesShowHandoutButton,
		LessonFilesFileListBlinking,
		LessonFilesRefresh,
		ModeAudioGraphStatus,
		ModeInstructionsStatus,
		ModeSubtitlesStatus,
		ModeButtonHide,
		ModeButtonShow,
		ModeButtonStatus,
		ModeExerciseStatus,
		LockVoiceInsert,
	}

	/// <summary>
	///    With this enum more than one command can be indicated to be issued simultaniously.
	/// </summary>
	public enum BookmarkCommandType
	{
		None = 0,
		EnableBookmarkSetButton,
		EnableBookmarkRemoveButton,
		DisableBookmarkSetButton,
		DisableBookmarkRemoveButton,
		ScrollToFirstBookmark
	}
}

using ButtonControl;
using ButtonToggleControl;
using BasicDisplayControl;
using GraphDisplayControl;
using NCommon;
using SliderControl;

using System;
using System.Windows.Forms;

namespace PlayerControl
{
	/// <summary>
	///    The different types of controls of the player class.
	/// </summary>
	public enum ControlType
	{
		None = 0,
		ButtonRecord,
		ButtonSpeak,
		ButtonPlay,
		ButtonPausePlay,
		ButtonPauseSpeak,
		ButtonStop,
		ButtonRecap,
		ButtonRepeat,
		BookmarkButtonSet,
		BookmarkButtonClear,
		BookmarkPanel,
		BookmarkButtonArrowLeft,
		BookmarkButtonArrowRight,
		BookmarkHalfMarkLeft,
		BookmarkHalfMarkRight,
		BookmarkMark,
		DisplaySliderTabulatorLeft,
		DisplaySliderTabulatorRight,
		DisplaySliderCurrentPositionUpper,
		DisplaySliderCurrentPositionLower,
		DisplaySliderCurrentPositionUpperGraph,
		DisplayDefaultBG,
		DisplayGraphBG,
		LabelCurrentTime,
		CurrentPositionSlider,
		CurrentPositionSliderGraph,
		BackgroundBalance,
		SliderBalance,
		CurrentPositionBalance,
		LessonFilesFilesArea,
		LessonFilesMyFilesButton,
		LessonFilesSessionFilesButton,
		LessonFilesMyFilesImage,
		LessonFilesSessionFilesImage,
		LessonFilesMyFilesText,
		LessonFilesSessionFilesText,
		LessonFilesMyFilesTooltip,
		LessonFilesSessionFilesTooltip,
		CurrentFileName,
		CurrentFileLength,
		ButtonNewFile,
		ButtonOpenFile,
		ButtonSaveFile,
		ButtonDisc,
		ButtonMenu,
		ButtonStopSpeak,
		DGCurrentPositionSlider,
		MarkToSpeakText,
		PlayProgramText,
		PlayStudentText,
		RecordStudentText,
		ButtonSpeakMarkToSpeak,
		ButtonPauseSpeakMarkToSpeak,
		ButtonSpeakRecord,
		ButtonPauseSpeakRecord,
		DigitizeAudioText,
		ButtonPreviousTrack,
		ButtonNextTrack,
		ButtonPreviousTrackDvd,
		ButtonNextTrackDvd,
		MenuItemRootMenu,
		ButtonMarkToSpeak,
		LessonFilesHandoutButton,
		LessonFilesHandoutImage,
		LessonFilesHandoutText,
		LessonFilesHandoutTooltip,
		LessonFilesHandoutReplaceFile,
		LessonFilesHandoutSaveAs,
		LessonFilesSaveFailed,
		ButtonMode,
		ModeAudioGraph,
		ModeInstructions,
		ModeSubtitles,
		ModeCDPlayer,
		LessonFilesHandoutSaveDescription,
		ModeExercise,
		ModeWWWRec,
		ModeAuxRec,
		ModeMicRec,
		ModeRecMode
	}

	/// <summary>
	///    The type of the player main activity.
	/// </summary>
	public enum PlayerMainActivityType
	{
		Nothing,
		MarkToSpeak,
		DigitizeAudio
	}

	/// <summary>
	///    Representing the layout of the player. 
	/// </summary>
	public enum DisplayType
	{
		None = 0,
		Standard,
		AudioGraph
	}

	/// <summary>
	///    Type of all events processed by this class.
	/// </summary>
	public enum EventTypePlayer
	{
		/// <summary> 
		///    Nothing next to do. 
		/// </summary>
		None = 0,

		/// <summary>
		///    A Control has been left clicked.
		/// </summary>
		Clicked,

		/// <summary>
		///    A Control has been rigth clicked.
		/// </summary>
		RightClicked,

		/// <summary>
		///    A trackbar has been moved.
		/// </summary>
		ItemMoved,

		/// <summary>
		///    A toggle button has been clicked off.
		/// </summary>
		ClickedOff,

		/// <summary>
		///    A value of a control has been changed.
		/// </summary>
		Changed,

		/// <summary>
		///    A file has been selected to be opened
		/// </summary>
		FileSelectedToOpen,

		/// <summary>
		///    Another file has been copied from My Lesson Files
		/// </summary>
		FileCopy,

		/// <summary>
		///    A file inside My Lesson Files has been deleted
		/// </summary>
		FileDelete,

		/// <summary>
		///    A Share-Symbol was dropped onto the Handout button
		/// </summary>
		CreateShare,

		/// <summary>
		///    A file was requested from another share
		/// </summary>
		RequestFileFromShare,

		/// <summary>
		///    Dummy event, not in use.
		/// </summary>
		Last,
	}

	/// <summary>
	///    Types of subcontrols belonging to the LessonFile control.
	/// </summary>
	public enum LFControlType
	{
		None = 0,
		MyFilesText,
		MyFilesTooltip,
		MyFilesImages,
		ButtonMyFiles,

		SessionFilesText,
		SessionFilesTooltip,
		SessionFilesImages,
		ButtonSessionFiles,

		HandoutFilesText,
		HandoutFilesTooltip,
		HandoutFilesImages,
		ButtonHandoutFiles,
		HandoutFilesReplaceFile,
		HandoutFilesSaveAs,
		HandoutFileSaveFailed,
		LessonFilesHandoutSaveDescription,
	}

	/// <summary>
	///    Types of the different filelists delivered by the LessonFile control.
	/// </summary>
	public enum LFFileListDirectory
	{
		None = 0,
		MyFiles,
		SessionFiles,
		ErrorMessage,
		HandoutFiles
	}

	/// <summary>
	///    Type of all events processed by this class.
	/// </summary>
	public enum EventTypeLessonFile
	{
		/// <summary>
		///    Nothing to call.
		/// </summary>
		None = 0,

		/// <summary>
		///    Listing of the subdirectory My Files has been chosen.
		/// </summary>
		MyFiles,

		/// <summary>
		///    Listing of the subdirectory Session Files has been chosen.
		/// </summary>
		SessionFiles,

		/// <summary>
		///    Something in the file list has been doubleclicked.
		/// </summary>
		FileListDoubleClicked,

		/// <summary>
		///    Enter has been pressed in the file list.
		/// </summary>
		FileListEnterPressed,

		/// <summary>
		///    Files will be copied inside My Lesson Files.
		/// </summary>
		FileCopy,

		/// <summary>
		///    Files will be deleted inside My Lesson Files.
		/// </summary>
		FileDelete,

		/// <summary>
		///    A handout file was selected
		/// </summary>
		HandoutFiles,

		/// <summary>
		///    A handout share is requested to be activated
		/// </summary>
		HandoutCreateShare,

		/// <summary>
		///    A handout file has been requested
		/// </summary>
		HandoutRequestFile,
	}

	/// <summary>
	///    Used to distinguish the class events.
	/// </summary>
	public enum LFCommandType
	{
		None = 0,
		ClearFileArea,
		DisableSessionFiles,
		EnableSessionFiles,
		DisableMyFiles,
		EnableMyFiles,
		DisableFileArea,
		EnableFileArea,
		HideSessionFiles,
		ShowSessionFiles,
		DeleteSelectedMyFile,
		DisableHandoutFiles,
		EnableHandoutFiles,
		HideHandoutFiles,
		ShowHandoutFiles,
		RefreshMyFiles
	}

	/// <summary>
	///    Type of all events processed by this control.
	/// </summary>
	public enum EventTypeBalance
	{
		/// <summary>
		///    Nothing to call.
		/// </summary>
		None = 0,

		/// <summary>
		///    The Balance has been changed.
		/// </summary>
		Changed
	}

	/// <summary>
	///    Used to choose an access to any property supported by this class.
	/// </summary>
	public enum LFPropertyType
	{
		None = 0,
		ActiveTextColor,
		InactiveTextColor,
		ActiveBackgroundColor,
		InactiveBackgroundColor
	}

	/// <summary>
	///    Delegate used for the Player event handler.
	/// </summary>
	public delegate void MyEventHandler (object sender, MyEventArgs e);

	/// <summary>
	///    Delegate used for the LessonFiles event handler.
	/// </summary>
	public delegate void MyLessonFilesEventHandler (object sender, LessonFilesEventArgs e);
}

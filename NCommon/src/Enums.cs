// The player's shared vocabulary. The parts were written against it at different times and spell
// one value several ways; such spellings are aliases of one member here (joined where one part
// sends what another waits for):
// - TEventCall: the XML parser's call_smccplugin_iframe reads a package and answers the player's
//   EventCall_Load; call_smccplugin_create writes one for EventCall_Save and for MffBuilder's
//   TReqAborting; its call_smccplugin_finished is the TReqRestart that MffBuilder waits for.
// - TEventCallback.EventCallback_ClosingFileBeforeOpening has the number of TEventCall.eOpen:
//   049's DummyForm queues it and fires it back into EventCall as a TEventCall, to open the graph
//   over the annotations that a load has just put in the timeline.
// - TProperty: the annotation walk is PropertyInt_AnnotationIndex (016 eTimeLineActualState,
//   056 TPropIntExportAnnotationIndex) filling PropertyString_CurrentAnnotationString
//   (eTimeLineState, TPropAnnotationIndex); the count is TPropIntCountOfAnnotation
//   (eTimeLineMaxStates). A message text for the host is XML_ERROR (033 EMessage).
namespace NCommon
{
	public enum TError
	{
		ENoError = 0,
		Error_NoError = ENoError,
		eNone = ENoError,
		HI_SUCCESS = ENoError,
		TNone = ENoError,
		iOpenResetBusy,
		iOpenResetCompleted,
		EUnsupportedFileFormat,
		ECouldNotFormatWav,
		ECouldNotCreateAnnotationFilter,
		ECouldNotCreateAudioFormatFilter,
		ECouldNotCreateWmaFilter,
		EWavDestNotFound,
		EFileWriterNotFound,
		EMp3FilterNotFound,
		EAsfFilterNotFound,
		EAcmFilterNotFound,
		EDspFilterNotFound,
		ETempDirNotFound,
		EFileErrorTempDir,
		EWavFormatNotSupported,
		EWmaFormatNotSupported
	}

	public enum TEventCall
	{
		EventCall_Load = 0,
		call_smccplugin_iframe = EventCall_Load,
		EventCall_Save,
		call_smccplugin_create = EventCall_Save,
		TReqAborting = EventCall_Save,
		EventCall_Close,
		eClose = EventCall_Close,
		EventCall_SaveRecording,
		eOpen,
		eUpdateThumbnails,
		eDvdPlay,
		eDvdStartPlayer,
		call_smccplugin_generatefiles,
		call_smccplugin_abortprocess,
		call_smccplugin_finished,
		TReqRestart = call_smccplugin_finished,
		// The host's player commands (049's EventCall): no part names them otherwise.
		EventCall_Play,
		EventCall_Pause,
		EventCall_Stop,
		EventCall_Record,
		EventCall_Speak,
		EventCall_Repeat,
		EventCall_Recap,
		eDvdStop,
		eDvdPause,
		eDvdForward,
		eDvdNextChapter,
		eDvdPrevChapter,
		eDvdRootMenu,
		eDvdTitleMenu,
		eDvdFullScreen
	}

	public enum TEventCallback
	{
		EventCallback_DataUpdate = 0,
		EventCallback_DirectXError,
		eError = EventCallback_DirectXError,
		EventCallback_DvdFileAddingDone,
		EventCallback_DvdStatusUpdate,
		EventCallback_FileClosed,
		EventCallback_StopRecording,
		callback_debugstring,
		EMessage = callback_debugstring,
		e16_9Change,
		eDVDOpen,
		eDVDPause,
		eDVDStop,
		EventCallback_ClosingFileBeforeOpening = TEventCall.eOpen
	}

	public enum TProperty
	{
		PropertyInt_SamplesPerSec = 0,
		PropertyInt_BitsPerSample,
		PropertyInt_Channels,
		PropertyInt_BufferCount,
		PropertyInt_BufferSize,
		PropertyInt_BufferSeconds,
		PropertyInt_StartTime,
		PropertyInt_EndTime,
		PropertyInt_AnnotationsEnabled,
		PropertyInt_UserApproveLogging,
		PropertyInt_TimerInterval,
		PropertyInt_Quality,
		PropertyInt_ClickTrackEnabled,
		PropertyInt_ClickTrackIndex,
		PropertyInt_ClickTrackOffset,
		PropertyInt_AnnotationsForFirstTrackEnabled,
		PropertyInt_ImplicitTrackAnnotationsEnabled,
		PropertyInt_CurrentIndex,
		PropertyInt_CurrentPosition,
		PropertyInt_PlayRate,
		PropertyInt_AutoSave,
		PropertyInt_LastError,
		eLastError = PropertyInt_LastError,
		TPropIntErrorCode = PropertyInt_LastError,
		PropertyInt_AnnotationIndex,
		eTimeLineActualState = PropertyInt_AnnotationIndex,
		TPropIntExportAnnotationIndex = PropertyInt_AnnotationIndex,
		PropertyInt_GraphIndex,
		PropertyInt_STGraphIndex,
		TPropIntCountOfAnnotation,
		eTimeLineMaxStates = TPropIntCountOfAnnotation,
		TPropIntCountOfTrack,
		VIDEOMODE,
		eScreenHeight,
		eScreenWidth,
		PropertyString_Filepath,
		XML_FileName = PropertyString_Filepath,
		TPropStringFileName = PropertyString_Filepath,
		PropertyString_AppType,
		PropertyString_userid,
		PropertyString_FileUserIds,
		PropertyString_CurrentAnnotationString,
		eTimeLineState = PropertyString_CurrentAnnotationString,
		TPropAnnotationIndex = PropertyString_CurrentAnnotationString,
		XML_ERROR,
		EMessage = XML_ERROR,
		ePlayback_FilterSelection,
		PropertyPTGraphInfo_CurrentTrackGraphInfo,
		PropertyST_ShortGraph
	}

	public enum TAnnotationType
	{
		EAnnotationTypeVideo = 0,
		eAnnotationVideo = EAnnotationTypeVideo,
		EAnnotationTypeImage,
		AT_USERIMAGE = EAnnotationTypeImage,
		EAnnotationTypeText,
		EAnnotationTypeSubtitle,
		AT_SUBTITLE = EAnnotationTypeSubtitle,
		TSubtitle = EAnnotationTypeSubtitle,
		EAnnotationTypeSubtitleWindow,
		EAnnotationTypeRange,
		TAudioAnnotation,
		TGuiAnnotation,
		ProgramTrack,
		AVQCartProgram
	}

	public enum TAnnotationEffect
	{
		AE_NONE = 0,
		autocontinue,
		cont,
		TAppendEffect,
		TClipText,
		eAnnotationFade
	}

	public enum TAnnotationCallType
	{
		ECreated = 0,
		EStart,
		EEnd,
		EError,
		EDurationUpdate,
		EForegroundUpdate,
		EShowPlayerControl
	}

	public enum TAnnotationPropertyType
	{
		PropertyAnnotation_String = 0,
		TPropAnnotationContent = PropertyAnnotation_String,
		eAnnotationGetAll = PropertyAnnotation_String,
		eAnnotationSetAll = PropertyAnnotation_String,
		TPropAnnotationDescription,
		eAnnotationGetMedia
	}

	public enum TAVQTrackType
	{
		EUnknown = 0,
		EAudio,
		TAudioTrack = EAudio,
		EVideo,
		EAVQTrackTypeVideo = EVideo,
		eTimeLineVideo = EVideo,
		ESdpType,
		EAVQTrackTypeStreamVideo = ESdpType,
		EAVQTrackTypeStreamVideoMovingRegion,
		EVideoTrack,
		eCaptureVideo,
		MMF
	}
}

using System.Drawing;
using System.Windows.Forms;

namespace ChatControl
{
    #region Enumerations
    public enum ControlType
    {
        None,

        /// <summary>
        /// Label Rooms
        /// </summary>
        LabelRooms,
        /// <summary>
        /// Label Participants
        /// </summary>
        LabelParticipants,
        /// <summary>
        /// Label Input
        /// </summary>
        LabelInput,
        /// <summary>
        /// Label Output
        /// </summary>
        LabelOutput,

        /// <summary>
        /// Button send
        /// </summary>
        ButtonSend,

        /// <summary>
        /// List Box for chairman select participants
        /// </summary>
        ListBoxParticipants,

        /// <summary>
        /// List Box for display conversation chat - output
        /// </summary>
        ListBoxOutput,

        /// <summary>
        /// Combo Box for select room type
        /// </summary>
        ComboBoxRooms,

        /// <summary>
        /// Text Box for chat input
        /// </summary>
        TextBoxInput,

        /// <summary>
        /// Default User Name
        /// </summary>
        DefaultUserName,

        /// <summary>
        /// Button for request or cancel mic
        /// </summary>
        ButtonRequestMic,

        /// <summary>
        /// Button for request share screen
        /// </summary>
        ButtonShareScreen,

        /// <summary>
        /// Image for juries have mic
        /// </summary>
        ImageMic,

        /// <summary>
        /// Image for juries ask for mic
        /// </summary>
        ImageRequestMic,

        /// <summary>
        /// Label Chairman Title
        /// </summary>
        LabelChairman,

        /// <summary>
        /// Text for chairman mute mic title
        /// </summary>
        TextMuteMicTitle,
        /// <summary>
        /// Text for chairman mute mic massage
        /// </summary>
        TextMuteMicText,
        /// <summary>
        /// Text for chairman give mic title
        /// </summary>
        TextParticipantGiveMicTitle,
        /// <summary>
        /// Text for chairman give mic massage
        /// </summary>
        TextParticipantGiveMicText,
        /// <summary>
        /// Text for participant unmute mic on 
        /// </summary>
        TextUnMuteMicText,
        /// <summary>
        /// Text for participant unmute mic off
        /// </summary>
        TextParticipantRemoveMicText,
        /// <summary>
        /// Text for Me - sender
        /// </summary>
        TextMe
    }

    /// <summary>
    /// Chat proerty
    /// </summary>
    public enum ChatProperty
    {
        None,
        Text,
        LinkClicked
    }
   
    /// <summary>
    /// Chat mode for NormalChat, RoundTable, and None as clear data and not display anything
    /// </summary>
    public enum ChatMode
    {
        None,
        NormalChat,
        RoundTable
    }

    /// <summary>
    /// Chat command for change the format display
    /// </summary>
    public enum ChatCommandType
    {
        None,
        Enable,
        Disable,
        FocusToInput,
        ChatMode,
        SetMicIcon,
        SetLED_OFF_Icon,
        SetLED_ON_Icon,
        SetRequestMicIcon,
        SetConference,
        SetMyUser,
        SetMuteMicIcon
    }
      /// <summary>
    /// event type for the chat control
    /// </summary>
    public enum EventTypeChat
    {None,SendButtonClicked,RoomSelected,LinkClicked,AskForFloorRequested,AskForFloorRequestCancelled  }
  

    #endregion
}

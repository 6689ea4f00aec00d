/*
 * Declares the delegate types behind the library's events, each taking the sender and a matching
 * EventArgs subclass; Participant and ParticipantList use three of them for role, audio-mode and
 * membership changes.
 */
namespace RoundTableLogic
{
   #region Delegates
   public delegate void ParticipantRoleChanged (object sender, ParticipantRoleChangedEventArgs e);
   public delegate void ParticipantAudioModeChanged (object sender, ParticipantAudioModeChangedEventArgs e);
   public delegate void ParticipantChanged (object sender, ParticipantChangedEventArgs e);
   public delegate void ConferenceChanged (object sender, ConferenceChangedEventArgs e);
   public delegate void ChatMessageSend (object sender, ChatMessageEventArgs e);
   public delegate void ChatMessageReceived (object sender, ChatMessageEventArgs e);
   public delegate void ChatEnabledChanged (object sender, ChatEnabledChangedEventArgs e);
   public delegate void ChatCleared (object sender, ChatClearedEventArgs e);
   #endregion Delegates
}

/*
 * Models conference participants and the list that holds them, raising events when a participant's
 * role or audio mode changes or a participant is added or removed. A participant's identity rests
 * on the wrapped user object, so ParticipantList lookups match by value through Equals rather than
 * by reference. The event argument classes carry the data for these notifications, and RoundTable
 * wraps a ConferenceOwner, passing its conference list and floor requests straight through.
 */
using System;
namespace RoundTableLogic
{
   public class ParticipantRoleChangedEventArgs : System.EventArgs
   {
      public Participant Participant;
      public Roles Role;

      public ParticipantRoleChangedEventArgs (Roles a_Role)
      {
         this.Role = a_Role;
      }
      /// <summary>
      /// Role is read from the participant itself, which the Role setter has already updated before
      /// it raises the event.
      /// </summary>
      public ParticipantRoleChangedEventArgs (Participant a_Participant, Roles a_Role)
      {
         this.Participant = a_Participant;
         this.Role = a_Participant.Role;
      }
   }
   public class ParticipantAudioModeChangedEventArgs : System.EventArgs
   {
      public Participant Participant;
      public AudioModes AudioMode;

      public ParticipantAudioModeChangedEventArgs (AudioModes a_Mode)
      {
         this.AudioMode = a_Mode;
      }
      public ParticipantAudioModeChangedEventArgs (Participant a_Participant, AudioModes a_Mode)
      {
         this.Participant = a_Participant;
         this.AudioMode = a_Mode;
      }
   }
   public class ChatMessageEventArgs : System.EventArgs
   {
      public Participant Participant;
      public string Message;
      public ChatMessageEventArgs (Participant a_Participant, string a_Message)
      {
         this.Participant = a_Participant;
         this.Message = a_Message;
      }
      public ChatMessageEventArgs (string a_Message)
      {
         this.Participant = null;
         this.Message = a_Message;
      }
   }
   public class ChatEnabledChangedEventArgs : System.EventArgs
   {
      public bool Enabled;
      public ChatEnabledChangedEventArgs (bool a_Enabled)
      {
         this.Enabled = a_Enabled;
      }
   }
   public class ChatClearedEventArgs : System.EventArgs
   {
      public ChatClearedEventArgs ()
      {
      }
   }
   public class Participant
   {
      public event ParticipantRoleChanged OnRoleChanged;
      public event ParticipantAudioModeChanged OnAudioModeChanged;

      /// <summary>
      /// Group users start as Master and all other users as Participant; every new participant
      /// starts Silent, and no events fire because no handler can be attached yet.
      /// </summary>
      public Participant (IXVIRO.Objects.IUser a_User)
      {
         user = a_User;
         if (a_User.Type == IXVIRO.Enums.UserType.IXVIRO_USER_TYPE_GROUP)
            role = Roles.Master;
         else
            role = Roles.Participant;
         audioMode = AudioModes.Silent;
      }
      /// <summary>
      /// The hash comes from the user's string form, so participants whose users give equal
      /// ToString text share a bucket, and Equals then decides by User.Equals.
      /// </summary>
      public override int GetHashCode ()
      {
         return user.ToString ().GetHashCode ();
      }
      public override bool Equals (object obj)
      {
         if (obj == null) {
            return false;
         }
         Participant o_User = (Participant)obj;
         return o_User.User.Equals (this.User);
      }
      public Roles Role {
         get {
            return role;
         }
         set {
            // Assigning the current role again does nothing, so no event fires.
            if (value != role) {
               role = value;
               if (OnRoleChanged != null)
                  OnRoleChanged (this, new ParticipantRoleChangedEventArgs (this, role));

               // Moving to the plain Participant role forces audio to Silent through the AudioMode
               // setter, so OnAudioModeChanged fires after OnRoleChanged, and only if the mode was
               // not already Silent.
               if (role == Roles.Participant)
                  AudioMode = AudioModes.Silent;
            }
         }
      }
      public IXVIRO.Objects.IUser User {
         get {
            return user;
         }
      }
      public AudioModes AudioMode {
         get {
            return audioMode;
         }
         set {
            if (audioMode != value) {
               audioMode = value;
               if (OnAudioModeChanged != null)
                  OnAudioModeChanged (this, new ParticipantAudioModeChangedEventArgs (this, audioMode));
            }
         }
      }
      public object Tag {
         get {
            return m_Tag;
         }
         set {
            this.m_Tag = value;
         }
      }
      object m_Tag;
      private AudioModes audioMode;
      private IXVIRO.Objects.IUser user;
      private Roles role;
   }
   public class ParticipantList
   {
      public event ParticipantChanged OnParticipantChanged;
      public ParticipantList ()
      {
         m_Participants = new System.Collections.Generic.List<Participant> ();
      }
      public int IndexOf (Participant c)
      {
         return m_Participants.IndexOf (c);
      }
      public Participant Get (IXVIRO.Objects.IUser u)
      {
         // A temporary Participant for the user serves as the search key; IndexOf matches it
         // through Participant.Equals on the user, and the stored instance, with its own handlers
         // and Tag, is returned.
         Participant searchPart = new Participant (u);
         int idx = IndexOf (searchPart);
         if (idx == -1)
            return null;
         else
            return m_Participants [idx];
      }
      public void RemoveAt (int i)
      {
         // The participant is read before removal so the event can carry it; the event fires after
         // the list has shrunk.
         Participant part = m_Participants [i];
         m_Participants.RemoveAt (i);
         if (OnParticipantChanged != null)
            OnParticipantChanged (this, new ParticipantChangedEventArgs (part, false));
      }
      public Participant this [int i] {
         get {
            return m_Participants [i];
         }
      }
      public void Add ( Participant c )
      {
         // There is no duplicate check, so adding an equal participant twice stores both and fires
         // two added events.
         m_Participants.Add (c);
         if (OnParticipantChanged != null)
            OnParticipantChanged (this, new ParticipantChangedEventArgs (c, true));
      }
      public void Clear ()
      {
         // Removed events fire for each participant while the list is still full, and then the
         // list is emptied in one step; with no handlers it just clears.
         if (OnParticipantChanged != null) {
            for (int i = 0; i < m_Participants.Count ; i++) {
               OnParticipantChanged (this, new ParticipantChangedEventArgs (m_Participants[i], false));
            }
         }
         m_Participants.Clear ();
      }
      public bool Contains ( Participant c )
      {
         return m_Participants.Contains (c);
      }
      public void Remove ( Participant c )
      {
         int i = m_Participants.IndexOf (c);
         // An absent participant is ignored and no event is raised.
         if (i != -1)
            RemoveAt (i);
      }
      public int Count {
         get {
            return m_Participants.Count;
         }
      }
      private System.Collections.Generic.List<Participant> m_Participants;
         }
   /// <summary>
   /// Every member passes straight through to the wrapped ConferenceOwner.
   /// </summary>
   public class RoundTable
   {
      private ConferenceOwner m_conferenceOwner;
      public RoundTable (IXVIRO.StateManager a_IXVIRO)
      {
         m_conferenceOwner = new ConferenceOwner (a_IXVIRO);
      }
      public RoundTable (IXVIRO.StateManager a_IXVIRO, bool a_Creator)
      {
         m_conferenceOwner = new ConferenceOwner (a_IXVIRO, a_Creator);
      }
      public ConferenceList Conferences {
         get {
            return m_conferenceOwner.Conferences;
         }
      }
      public void AskForFloor ()
      {
         m_conferenceOwner.AskForFloor ();
      }

      public void CancelAskForFloor ()
      {
         m_conferenceOwner.CancelAskForFloor ();
      }
   }
}

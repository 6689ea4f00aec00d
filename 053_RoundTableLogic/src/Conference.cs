/*
 * Models one conference (its participants, chat log, chat-enabled flag and bound session) and
 * relays changes between them, local subscribers and an IConferenceOwner. Participant and chat
 * list events reach private handlers, which call the owner once Owner is set and then re-raise the
 * conference's own events with the conference as sender. A conference made with only a name has no
 * classroom, participant list or chat list, and serves as a lookup key, since equality and hashing
 * use Name alone. The States constants name the shared properties that the owner publishes and
 * hooks.
 */
namespace RoundTableLogic
{
  using System;
  using IXVIRO.Enums;
  using IXVIRO.Objects;
  using IXVIRO;

  /// <summary>
  /// Each path string is used both to publish a state with SetState and to hook it with
  /// HookProperty, so both sides must use the same value.
  /// </summary>
  public class States
  {
    /// <summary>
    /// Conference Name state has structure "prefix/path".
    /// If told to by Conference Owner then a StateList is created
    /// for the COnference Session with this path set to the Conference Name.
    /// </summary>
    public const string ConferenceName = "Conference/Name";

    /// <summary>
    /// Chat Enabled state has structure "prefix/path".
    /// </summary>
    public const string ChatEnabled = "Conference/Chat";

    /// <summary>
    /// Participant Role state has structure "prefix/path".
    /// If told to by Conference Owner then a StateList is created
    /// for the User with its Participant Role.
    /// </summary>
    public const string UserRole = "ConferenceParticipant/Role";

    /// <summary>
    /// Participant AudioMode state has structure "prefix/path".
    /// If told to by Conference Owner then a StateList is created
    /// for the User with its Participant Audio Mode.
    /// </summary>
    public const string AudioMode = "ConferenceParticipant/AudioMode";

    /// <summary>
    /// Check if Participant is still in Conference.
    /// </summary>
    public const string InConference = "ConferenceParticipant/InConference";
  } // class States

  public class Constants
  {
    public const string ConferencePrefix = "CONFERENCE_";
  } // class Constants

  public class Conference
  {
    public event ParticipantChanged OnParticipantChanged;
    
    public event ParticipantRoleChanged OnParticipantRoleChanged;
    
    public event ParticipantAudioModeChanged OnParticipantAudioModeChanged;

    public event ChatMessageReceived OnChatMessageReceived;
    
    public event ChatCleared OnChatCleared;
    
    public event ChatEnabledChanged OnChatEnabledChanged;
    
    /// <summary>
    /// Created only by the classroom constructor, and reachable only through the Participants
    /// getter, which checks for a classroom first.
    /// </summary>
    private ParticipantList m_pParticipants;

    private ChatItemList m_pChatItems;

    private object m_Tag = null;

    /// <summary>
    /// Stays null until assigned, which ConferenceOwner does when it binds a session or builds a
    /// conference. While it is null, participant and chat-enabled changes stay local and
    /// SendMessage throws.
    /// </summary>
    private IConferenceOwner m_pOwner = null;

    public IConferenceOwner Owner
    {               
      set {m_pOwner = value; }
    }
    
    private bool m_bChatEnabled = false;
    
    private string m_strName;

    private string m_strGuiName = null;

    private IClassRoom m_pClassRoom = null;

    private ISession m_pSession = null;

    private double m_VolumeGain;

    /// <summary>
    /// Builds a key-only conference. Name is set, but there is no classroom, participant list or
    /// chat list, so Participants, Classroom and Session throw InvalidOperationException and
    /// ChatItems returns null. ConferenceOwner passes such instances to IndexOf to find a stored
    /// conference by name.
    /// </summary>
    public Conference( string a_Name )
    {
      if( (a_Name == null) || (a_Name.Length == 0) )
      {
        throw new System.ArgumentNullException( "Name is null or empty" );
      }
      
      m_pClassRoom  = null;
      m_strName     = a_Name;
      m_strGuiName  = null;
      m_bChatEnabled= false;
      m_pOwner      = null;
    }

    /// <summary>
    /// Creates the participant and chat lists and wires their events to this conference's handlers,
    /// so every later change to either list passes through it.
    /// </summary>
    public Conference( IClassRoom a_Class, string a_Name )
    {
      if( a_Class == null )
      {
        throw new System.ArgumentNullException( "Classroom" );
      }
      
      if( (a_Name == null) || (a_Name.Length == 0) )
      {
        throw new System.ArgumentNullException( "Name is null or empty" );
      }
      
      m_pClassRoom  = a_Class;
      m_strName     = a_Name;
      m_strGuiName  = null;
      m_bChatEnabled= false;
      m_pOwner      = null;
      
      m_pParticipants = new ParticipantList();
      m_pParticipants.OnParticipantChanged += new ParticipantChanged( On_ParticipantListChanged );
      
      m_pChatItems = new ChatItemList();
      m_pChatItems.OnChatMessageReceived += new ChatMessageReceived( On_ChatItemListReceived );
    }
    
    /// <summary>
    /// Keeps the original event args but replaces the sender with this conference. DynamicInvoke
    /// wraps any exception a handler throws in a TargetInvocationException.
    /// </summary>
    private void On_ChatItemListReceived( object sender, ChatMessageEventArgs e )
    {
      if( OnChatMessageReceived != null )
      {
        OnChatMessageReceived.DynamicInvoke( new object[] { this, e } );
      }
    }
    
    public override int GetHashCode()
    {
      return m_strName.GetHashCode();
    }
    
    /// <summary>
    /// Two conferences are equal when their names match, whatever their classroom or session. This
    /// is what lets key-only instances find stored ones in ConferenceList.
    /// </summary>
    public override bool Equals( object obj )
    {
      if( obj == null )
      {
        return false;
      }
      
      Conference a_Conf = (Conference)obj;
      return a_Conf.Name.Equals( this.Name );
    }

    public ParticipantList Participants
    {
      get
      {
        if( m_pClassRoom == null )
        {
          throw new System.InvalidOperationException();
        }
        
        return m_pParticipants;
      }
    }

    public IClassRoom Classroom
    {
      get
      {
        if( m_pClassRoom == null )
        {
          throw new System.InvalidOperationException();
        }
        
        return m_pClassRoom;
      }
    }

    /// <summary>
    /// Session stays null until ConferenceOwner binds the session announced for this conference.
    /// </summary>
    public ISession Session
    {
      get
      {
        if( m_pClassRoom == null )
        {
          throw new System.InvalidOperationException();
        }
        
        return m_pSession;
      }
      
      set
      {
        if( m_pClassRoom == null )
        {
          throw new System.InvalidOperationException();
        }
        
        m_pSession = value;
      }
    }

    public string Name
    {
      get
      {
        return m_strName;
      }
    }

    public string GuiName
    {
      get
      {
        return m_strGuiName;
      }

      set
      {
        m_strGuiName = value;
      }
    }

    public ChatItemList ChatItems
    {
      get
      {
        return m_pChatItems;
      }
    }

    /// <summary>
    /// The message is not added to ChatItems here; the owner sends it and records the local copy.
    /// </summary>
    public void SendMessage( string a_Msg )
    {
      if( m_pOwner == null )
      {
        throw new System.InvalidOperationException( "Conference not ready. Can not send messages yet." );
      }
        
      m_pOwner.SendChatMessage( this, a_Msg );
    }

    /// <summary>
    /// Sets the active speaker in the conference.
    /// Changes a participants audio mode to Speaking and iff
    /// a_SilenceTheRest is true then all other participants with the Participant role
    /// who are not asking for the floor are changed to silent.
    /// </summary>
    public void SetActiveSpeaker( Participant a_Participant, bool a_SilenceTheRest )
    {
      // Matching uses Participant.Equals. Without silencing, the loop stops at the matched
      // participant. With silencing it runs to the end. For example, given A (Participant,
      // Speaking), target B, C (Participant, AskingForFloor) and D (Chairman, Speaking), B becomes
      // Speaking, A becomes Silent, and C and D are left unchanged.
      for( int i = 0; i < m_pParticipants.Count; i++ )
      {
        if( m_pParticipants[i].Equals( a_Participant ) )
        {
          m_pParticipants[i].AudioMode = AudioModes.Speaking;
        
          if( a_SilenceTheRest == false )
          {
            return;
          }
        }
        else
        {
          if( (a_SilenceTheRest == true) &&
              (m_pParticipants[i].AudioMode != AudioModes.AskingForFloor) &&
            (m_pParticipants[i].Role == Roles.Participant) )
          {
            m_pParticipants[i].AudioMode = AudioModes.Silent;
          }
        }
      }
    }

    public bool ChatEnabled
    {
      get
      {
        return m_bChatEnabled;
      }
      
      set
      {
        // Only a real change acts. The owner is told first so it can publish the value, then local
        // subscribers are notified. Assigning the current value again does nothing.
        if( value != m_bChatEnabled )
        {
          m_bChatEnabled = value;
       
          if( m_pOwner != null )
          {
            m_pOwner.SendChatEnabled( this, value );
          }

          if( OnChatEnabledChanged != null )
          {
            OnChatEnabledChanged.DynamicInvoke( new object[] { this, new ChatEnabledChangedEventArgs( value ) } );
          }
        }
      }
    }
    
    /// <summary>
    /// The owner is called before the participant's events are hooked or unhooked, and subscribers
    /// are told last. The removal builds fresh delegates, which still detach the earlier ones
    /// because delegates compare by target and method.
    /// </summary>
    private void On_ParticipantListChanged( object sender, ParticipantChangedEventArgs e )
    {
      if( m_pOwner != null )
      {
        m_pOwner.ParticipantChanged( this, e.Participant, e.Added );
      }
      
      if( e.Added == true )
      {
        e.Participant.OnRoleChanged += new ParticipantRoleChanged( On_ParticipantRoleChanged );
        e.Participant.OnAudioModeChanged += new ParticipantAudioModeChanged( On_ParticipantAudioModeChanged );
      }
      else
      {
        e.Participant.OnRoleChanged -= new ParticipantRoleChanged( On_ParticipantRoleChanged );
        e.Participant.OnAudioModeChanged -= new ParticipantAudioModeChanged( On_ParticipantAudioModeChanged );
      }
    
      if( OnParticipantChanged != null )
      {
        OnParticipantChanged.DynamicInvoke( new object[] { this, e } );
      }
    }
    
    /// <summary>
    /// The event is re-raised with the sending participant as its participant, rather than
    /// e.Participant.
    /// </summary>
    private void On_ParticipantAudioModeChanged( object sender, ParticipantAudioModeChangedEventArgs e )
    {
      if( m_pOwner != null )
      {
        m_pOwner.AudioModeChanged( this, e.Participant );
      }

      if( OnParticipantAudioModeChanged != null )
      {
        OnParticipantAudioModeChanged.DynamicInvoke( new object[] { this, new ParticipantAudioModeChangedEventArgs( (Participant)sender, e.AudioMode ) } );
      }
    }
    
    private void On_ParticipantRoleChanged( object sender, ParticipantRoleChangedEventArgs e )
    {
      if( m_pOwner != null )
      {
        m_pOwner.RoleChanged( this, e.Participant );
      }

      if( OnParticipantRoleChanged != null )
      {
        OnParticipantRoleChanged.DynamicInvoke( new object[] { this, new ParticipantRoleChangedEventArgs( (Participant)sender, e.Role ) } );
      }
    }
    
    public object Tag
    {
      get
      {
        return m_Tag;
      }
      
      set
      {
        m_Tag = value;
      }
    }

    public double VolumeGain
    {
      get
      {
        return m_VolumeGain;
      }
      
      set
      {
        m_VolumeGain = value;
      }
    }
  } // class Conference
} // namespace RoundTableLogic

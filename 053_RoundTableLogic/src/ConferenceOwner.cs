/*
 * Bridges local Conference objects and the shared session state reached through a StateManager.
 * Local changes arrive through the IConferenceOwner callbacks and go out as states, audio
 * properties, session membership or chat packets. Remote state changes, session events and
 * received objects arrive through the handlers hooked in Init and are applied back to the
 * conferences. The creator side creates and deletes sessions and publishes participant states,
 * while other sides rebuild conferences and participants from what the creator published.
 * Per-thread mask lists keep a change that is being applied from a remote source from being
 * published again when it re-enters a callback on the same thread.
 */
namespace RoundTableLogic
{
  using System;
  using System.Threading;
  using System.Collections.Generic;
  using IXVIRO.Enums;
  using IXVIRO.Objects;
  using IXVIRO;

  public class ConferenceOwner : IConferenceOwner
  {
    /// <summary>
    /// Each mask list holds the managed thread ids currently applying one kind of change. A
    /// callback that finds its own thread listed returns without publishing.
    /// </summary>
    private List<int> m_ChatMessageReceivedFromMask = new List<int>();

    private List<int> m_RoleChangedFromMask = new List<int>();
    
    private List<int> m_AudioModeChangedFromMask = new List<int>();
    
    private List<int> m_ChatEnabledChangedFromMask = new List<int>();

    private StateManager m_pIXVIRO = null;

    /// <summary>
    /// Local user.
    /// </summary>
    private IUser m_pMuUser = null;

    private ConferenceList m_cConferences;

    /// <summary>
    /// True only through the two-argument constructor. It decides whether this side creates
    /// sessions and publishes conference and participant states, or only mirrors them.
    /// </summary>
    private bool m_bIsConferenceCreator = false;

    /// <summary>
    /// Locks the list because handlers can run on several threads. Only the calling thread's own
    /// entry counts.
    /// </summary>
    private static bool IsMasked( List<int> a_Mask )
    {
      lock( a_Mask )
      {
        return a_Mask.Contains( Thread.CurrentThread.ManagedThreadId );
      }
    }

    /// <summary>
    /// Adds one entry per call, and Unmask removes one, so nested pairs on a thread stay balanced.
    /// Callers pair them in try/finally so an exception never leaves a thread masked.
    /// </summary>
    private static void Mask( List<int> a_Mask )
    {
      lock( a_Mask )
      {
        a_Mask.Add( Thread.CurrentThread.ManagedThreadId );
      }
    }

    private static void Unmask( List<int> a_Mask )
    {
      lock( a_Mask )
      {
        a_Mask.Remove( Thread.CurrentThread.ManagedThreadId );
      }
    }
    
    public ConferenceOwner( StateManager a_IXVIRO )
    {
      Init( a_IXVIRO );
    }
    
    public ConferenceOwner( StateManager a_IXVIRO, bool a_Creator )
    {
      m_bIsConferenceCreator = a_Creator;
      Init( a_IXVIRO );
    }
    
    /// <summary>
    /// Throws before any hook is made if the state manager is null. WhoAmI fills the local user by
    /// reference before the hooks are added, since the handlers compare against that user.
    /// </summary>
    private void Init( StateManager a_IXVIRO )
    {
      if( a_IXVIRO == null )
      {
        throw new System.ArgumentNullException( "IXVIRO" );
      }

      m_ChatEnabledChangedFromMask = new List<int>();
      m_AudioModeChangedFromMask = new List<int>();
      m_RoleChangedFromMask = new List<int>();
      
      m_ChatMessageReceivedFromMask= new List<int>();
      
      m_pIXVIRO = a_IXVIRO;
      m_pIXVIRO.Interface.WhoAmI( ref m_pMuUser );
      
      m_cConferences = new ConferenceList();
      m_cConferences.OnConferenceChanged += new ConferenceChanged( On_ConferencesChanged );
      
      m_pIXVIRO.Interface.Events.eventClassRoomSessionChanged += new IXVIRO.Events.IXVIROClassRoomSessionChanged( On_SessinChanged );
      m_pIXVIRO.Interface.Events.eventSessionUserChanged += new IXVIRO.Events.IXVIROSessionUserChanged( On_SessionUserChanged );
      m_pIXVIRO.CommonOperations.Events.eventSessionObjectReceived += new IXVIRO.Events.IXVIROSessionObjectReceived( On_ObjectReceived );
      m_pIXVIRO.Interface.Events.HookProperty( States.ConferenceName, new IXVIRO.Events.IXVIROSessionPropertyChanged( On_ConferenceNameChange ) );
      m_pIXVIRO.Interface.Events.HookProperty( States.ChatEnabled, new IXVIRO.Events.IXVIROSessionPropertyChanged( OnSessionChatEnabledChange ) );
      m_pIXVIRO.Interface.Events.HookProperty( States.UserRole, new IXVIRO.Events.IXVIROUserPropertyChanged( OnUserRoleChange ) );
      m_pIXVIRO.Interface.Events.HookProperty( States.AudioMode, new IXVIRO.Events.IXVIROUserPropertyChanged( OnUserAudioModeChange ) );
      
      m_pIXVIRO.Interface.Events.HookProperty( "Audio/*", new IXVIRO.Events.IXVIROUserPropertyChanged( OnUserAudioChange ) );
    }
    
    public ConferenceList Conferences
    {
      get
      {
        return m_cConferences;
      }
    }
    
    /// <summary>
    /// The break leaves only the participant loop, so the local user is marked AskingForFloor in
    /// every conference that holds them.
    /// </summary>
    public void AskForFloor()
    {
      for( int indConference = 0; indConference < Conferences.Count; indConference++ )
      {	
	      for( int indParticipant = 0; indParticipant < Conferences[indConference].Participants.Count; indParticipant++ )
	      {
          if( Conferences[indConference].Participants[indParticipant].User != null )
          {
	          if( Conferences[indConference].Participants[indParticipant].User.Equals( m_pMuUser ) == true )
	          {
              Conferences[indConference].Participants[indParticipant].AudioMode = AudioModes.AskingForFloor;
              
              break;
            }
          }
	      }
      }
    }
    
    /// <summary>
    /// Only a pending AskingForFloor request is reverted to Silent; Speaking or Silent modes are
    /// left unchanged.
    /// </summary>
    public void CancelAskForFloor()
    {
      for( int indConference = 0; indConference < Conferences.Count; indConference++ )
      {	
	      for( int indParticipant = 0; indParticipant < Conferences[indConference].Participants.Count; indParticipant++ )
	      {
          if( Conferences[indConference].Participants[indParticipant].User != null )
          {
	          if( Conferences[indConference].Participants[indParticipant].User.Equals( m_pMuUser ) == true )
	          {
              if( Conferences[indConference].Participants[indParticipant].AudioMode == AudioModes.AskingForFloor )
              {
                Conferences[indConference].Participants[indParticipant].AudioMode = AudioModes.Silent;
              }
              
              break;
            }
          }	
	      }
      }
    }
    
    /// <summary>
    /// Runs after ConferenceList adds or removes a conference. Only the creator creates a
    /// conferencing session named after the conference or deletes its bound session. A
    /// NullReferenceException from these calls is swallowed, so the list operation still completes.
    /// </summary>
    private void On_ConferencesChanged( object sender, ConferenceChangedEventArgs e )
    {
      try
      {
        if( e.Added == true )
        {
          if( m_bIsConferenceCreator == true )
          {
            m_pIXVIRO.CommonOperations.CreateSession( e.Conference.Classroom, e.Conference.Name, SessionType.Conferencing );
          }
        }
        else
        {
          if( m_bIsConferenceCreator == true )
          {
            m_pIXVIRO.CommonOperations.DeleteSession( e.Conference.Classroom, e.Conference.Session );
          }            
        }
      }
      catch( System.NullReferenceException )
      {
      }
    }

    /// <summary>
    /// The mask is set only while this method's own AddItem call runs, so a chat subscriber that
    /// sends from its handler is not sent again. The packet goes out even if the local user is not
    /// a participant, but then no local chat item is recorded.
    /// </summary>
    public void SendChatMessage( Conference c, string m )
    {
      if( IsMasked( m_ChatMessageReceivedFromMask ) == true )
      {
        return;
      }

      ChatPacket pkt = new ChatPacket();
      pkt.Type = ChatPacketType.Message;
      pkt.Message = m;

      m_pIXVIRO.CommonOperations.SendObject( c.Classroom, c.Session, pkt );
      
      Participant pUserWhoSentIt = new Participant( m_pMuUser );
      int index;
      
      // A throwaway participant for the local user finds the stored one through Participant
      // equality, so the chat item refers to the list's own instance.
      index = c.Participants.IndexOf( pUserWhoSentIt );

      if( index == -1 )
      {
        return;
      }

      pUserWhoSentIt = c.Participants[index];

      ChatItem pItem = new ChatItem();
      pItem.Message = m;
      pItem.Participant = pUserWhoSentIt;

      try
      {
        Mask( m_ChatMessageReceivedFromMask );
        c.ChatItems.AddItem( pItem );
      }
      finally
      {
        Unmask( m_ChatMessageReceivedFromMask );
      }
    }

    /// <summary>
    /// Only the creator publishes the flag, and not while OnSessionChatEnabledChange is applying a
    /// remote value on this thread. Inherit is false here, unlike the per-user states.
    /// </summary>
    public void SendChatEnabled( Conference c, bool b )
    {
      if( m_bIsConferenceCreator == false )
      {
        return;
      }
      
      if( IsMasked( m_ChatEnabledChangedFromMask ) == false )
      {
        PropertyBag pBag = new PropertyBag();
        pBag.Add( States.ChatEnabled, b );
        pBag.VisibleToAll = true;
        pBag.Inherit = false;
      
        m_pIXVIRO.CommonOperations.SetState( c.Classroom, c.Session, pBag );
      }
    }
    
    /// <summary>
    /// Acts on the creator side only. For an added participant who is the local user, the role is
    /// forced to Master under the role mask so RoleChanged does not publish it separately. Role,
    /// audio mode and conference name then go out in one bag before the user joins the session. A
    /// removal just takes the user out of the session. A NullReferenceException anywhere is
    /// swallowed.
    /// </summary>
    public void ParticipantChanged( Conference c, Participant p, bool b )
    {
      try
      {
        Conference pConference = c;
        
        if( m_bIsConferenceCreator == true )
        {
          if( b == true )
          {
            if( (m_bIsConferenceCreator == true) && (p.User.Equals( m_pMuUser ) == true) )
            {
              Mask( m_RoleChangedFromMask );
              try
              {
                p.Role = Roles.Master;
              }
              finally
              {
                Unmask( m_RoleChangedFromMask );
              }
            }
          
            PropertyBag pBag = new PropertyBag();
            pBag.Add( States.UserRole, (int)p.Role );
            pBag.Add( States.AudioMode, (int)p.AudioMode );
            pBag.Add( States.InConference, pConference.Name );
            pBag.VisibleToAll = true;
            pBag.Inherit = true;
          
            m_pIXVIRO.CommonOperations.SetState( pConference.Classroom, p.User, pBag );
            m_pIXVIRO.CommonOperations.AddUserToSession( pConference.Classroom, pConference.Session, p.User );
          }
          else
          {
            m_pIXVIRO.CommonOperations.RemoveUserFromSession( pConference.Classroom, pConference.Session, p.User );
          }
        }
      }
      catch( System.NullReferenceException )
      {
      }
    }

    /// <summary>
    /// Skipped while OnUserAudioModeChange is applying a remote mode on this thread. Speaking
    /// clears Block_Sending for the user in this session and any other mode sets it; the mode is
    /// then published as an int state.
    /// </summary>
    public void AudioModeChanged( Conference c, Participant p )
    {
      try
      {
        if( IsMasked( m_AudioModeChangedFromMask ) == true )
        {
          return;
        }
      
        if( p.AudioMode == AudioModes.Speaking )
        {
          PropertyBag pBag = new PropertyBag();
          pBag.Add( "Block_Sending", false );
          pBag.Inherit = true;
          m_pIXVIRO.AudioOperations.SetProperties( c.Classroom, p.User, c.Session, pBag, UtilPropertySetType.Override ); 
        }
        else
        {
          PropertyBag pBag = new PropertyBag();
          pBag.Add( "Block_Sending", true );
          pBag.Inherit = true;
          m_pIXVIRO.AudioOperations.SetProperties( c.Classroom, p.User, c.Session, pBag, UtilPropertySetType.Override ); 
        }
      
        // states always visible to all
        PropertyBag pValue = new PropertyBag();
        pValue.Add( States.AudioMode, Convert.ToInt32( p.AudioMode ) );
        pValue.VisibleToAll = true;
        pValue.Inherit = true;
        m_pIXVIRO.CommonOperations.SetState( c.Classroom, p.User, pValue );
      }
      catch( System.NullReferenceException )
      {
      }
    }

    /// <summary>
    /// Publishes the role unless the thread is applying a remote role or ParticipantChanged is
    /// forcing Master.
    /// </summary>
    public void RoleChanged( Conference c, Participant p )
    {
      if( IsMasked( m_RoleChangedFromMask ) == true )
      {
        return;
      }

      PropertyBag pValue = new PropertyBag();
      pValue.Add( States.UserRole, (int)p.Role );
      pValue.VisibleToAll = true;
      pValue.Inherit = true;
    
      try
      {
        m_pIXVIRO.CommonOperations.SetState( c.Classroom, p.User, pValue );
      }
      catch( System.NullReferenceException )
      {
      }
    }

    /// <summary>
    /// Objects that are not a ChatPacket end at the failed cast. The session id is matched against
    /// conference names through a key-only conference, and the sender must already be a
    /// participant. Enable is honoured only from a Master or Chairman. That assignment is not
    /// masked, so on the creator side it continues into SendChatEnabled and is published. Clear
    /// packets are accepted but change nothing.
    /// </summary>
    private void On_ObjectReceived( IUser a_pFrom, IClassRoom a_pClassRoom, ISession a_pSession, Object a_pObject )
    {
      ChatPacket pkt;

      try
      {
        pkt = (ChatPacket)a_pObject;
      }
      catch( InvalidCastException )
      {
        return;
      }
      
      ChatItem pItem = new ChatItem();
      Conference c = new Conference( a_pSession.SessionId );

      int index = Conferences.IndexOf( c );

      if( index == -1 )
      {
        return;
      }
      
      c = Conferences[index];

      Participant p = new Participant( a_pFrom );
      
      index = c.Participants.IndexOf( p );
      
      if( index == -1 )
      {
        return;
      }
      
      p = c.Participants[index];

      switch( pkt.Type )
      {
        case ChatPacketType.Enable:
          if( (p.Role == Roles.Master) || (p.Role == Roles.Chairman) )
          {
            c.ChatEnabled = pkt.Enable;
          }
            break;
        
        case ChatPacketType.Message:
          pItem.Participant = p;
          pItem.Message = pkt.Message;
          
          c.ChatItems.AddItem( pItem );
        break;

        case ChatPacketType.Clear:
        break;
      }
    }

    /// <summary>
    /// A user without a published role state is ignored. Non-creators add a participant with the
    /// published role and audio mode, and the mode defaults to 0 when unset. The creator adds only
    /// through its own calls, so for it only removals apply here, matched through Participant
    /// equality with a fresh instance.
    /// </summary>
    private void On_SessionUserChanged( IClassRoom a_pClassRoom, ISession a_pSession, IUser a_pUser, StateOperation a_StateOperation )
    {
      int index;

      index = Conferences.IndexOf( new Conference( a_pClassRoom, a_pSession.SessionId ) );
      
      if( index == -1 )
      {
        return;
      }

      Object tmp;

      tmp = ((IStateListOwner)a_pUser).StateListInterface.GetProperty( States.UserRole );
      
      if( tmp == null )
      {
        return;
      }

      Roles role;
      Object tmpMode = ((IStateListOwner)a_pUser).StateListInterface.GetProperty( States.AudioMode );
      
      if( m_bIsConferenceCreator == false )
      {
        role = (Roles)Convert.ToInt32( tmp );
        AudioModes mode = (AudioModes)( tmpMode != null ? Convert.ToInt32( tmpMode ) : 0 );

        if( a_StateOperation == StateOperation.SO_Add )
        {
          // Add the user to the conference.
          Participant pTmp = new Participant( a_pUser );
          pTmp.Role = role;
          pTmp.AudioMode = mode;
          m_cConferences[index].Participants.Add( pTmp );
        }
      }

      if( a_StateOperation == StateOperation.SO_Remove )
      {
        Participant pTmp = new Participant( a_pUser );
        
        // Remove the user from the conference.
        m_cConferences[index].Participants.Remove( pTmp );
      }
    }

    /// <summary>
    /// A repeated add for a conference whose session is already bound is ignored. Owner is set
    /// here, so participants added before this point never reached ParticipantChanged; the creator
    /// replays them after publishing the conference name state. Any other operation drops the
    /// conference, which on the creator side also deletes the session through
    /// On_ConferencesChanged.
    /// </summary>
    private void On_SessinChanged( IClassRoom a_pClassRoom, ISession a_pSession, IXVIRO.Enums.StateOperation a_StateOperation )
    {
      int index;

      index = Conferences.IndexOf( new Conference( a_pClassRoom, a_pSession.SessionId ) );
      
      if( index == -1 )
      {
        return;
      }

      if( a_StateOperation == StateOperation.SO_Add )
      {
        if( m_cConferences[index].Session != null )
        {
          return;
        }

        m_cConferences[index].Session = a_pSession;
        m_cConferences[index].Owner = this;
        
        if( m_bIsConferenceCreator == true )
        {
          PropertyBag pBag = new PropertyBag();
          pBag.Add( States.ConferenceName, m_cConferences[index].Name );
          pBag.VisibleToAll = true;
          pBag.Inherit = false;
          
          try
          {
            m_pIXVIRO.CommonOperations.SetState( m_cConferences[index].Classroom, m_cConferences[index].Session, pBag );
          }
          catch( System.NullReferenceException )
          {
          }

          for( int i = 0; i < m_cConferences[index].Participants.Count; i++ )
          {
            ParticipantChanged( m_cConferences[index], m_cConferences[index].Participants[i], true );
          }
        }
      }
      else
      {
        // session has left the classroom so simply remove it from our cache.
        m_cConferences.Remove( m_cConferences[index] );
      }
    }

    /// <summary>
    /// The ChatEnabled assignment runs under the chat-enabled mask, so SendChatEnabled does not
    /// publish it again, but it still raises OnChatEnabledChanged. Any operation other than add
    /// turns chat off.
    /// </summary>
    private void OnSessionChatEnabledChange( IClassRoom a_pClassRoom, ISession a_pSession, string a_strName, IStateList a_pStateList, StateOperation a_StateOperation )
    {
      #region Check if the state change was set by myself.
      if( a_pStateList.Creator.Equals( m_pMuUser ) == true )
      {
        return;
      }
      #endregion

      Conference c = new Conference( a_pSession.SessionId );

      #region Check if the conference doesn't exist.
      int index = Conferences.IndexOf( c );

      if( index == -1 )
      {
        return;
      }
      #endregion

      c = Conferences[index];
      
      try
      {
        Mask( m_ChatEnabledChangedFromMask );
      
        if( a_StateOperation == StateOperation.SO_Add )
        {
          c.ChatEnabled = Convert.ToBoolean( a_pStateList.Value );
        }
        else
        {
          c.ChatEnabled = false;
        }
      }
      finally
      {
        Unmask( m_ChatEnabledChangedFromMask );
      }
    }

    /// <summary>
    /// Only non-creators act. On add, a classroom-bound conference named by the state value gets
    /// its session and owner before ConferenceList.Add. Then every session user carrying an
    /// InConference state, whatever its value, becomes a participant. On removal, an instance built
    /// from the value removes the stored conference with that name.
    /// </summary>
    private void On_ConferenceNameChange( IClassRoom a_pClassRoom, ISession a_pSession, string a_strName, IStateList a_pStateList, StateOperation a_StateOperation )
    {
      if( a_StateOperation == StateOperation.SO_Add )
	    {
	      if( m_bIsConferenceCreator == false )
	      {
          // Create a new conference for the graphics interface.
          Conference pTmp = new Conference( a_pClassRoom, (string)a_pStateList.Value );
          pTmp.Session = a_pSession;
	        pTmp.Owner = this;
	        
	        m_cConferences.Add( pTmp );
          
          // Add the session users that are already in the conference.
          for( int i = 0; i < ((IUserListOwner)a_pSession).UserListInterface.Count; i++ )
          {
            Participant p = new Participant( ((IUserListOwner)a_pSession).UserListInterface.GetUserInterface( i ) );

            if( ((IStateListOwner)p.User).StateListInterface.GetProperty( States.InConference ) != null )
            {
              // Add already existing user to the conference.
              pTmp.Participants.Add( p );
            }
          }
	      }
	    }
      else
      {
	      if( m_bIsConferenceCreator == false )
	      {
          Conference pTmp = new Conference( a_pClassRoom, (string)a_pStateList.Value );
          
          // Remove  the conference from the graphics interface.
	        m_cConferences.Remove( pTmp );
	      }
      }
    }

    /// <summary>
    /// Ignores roles this side set itself. Under the role mask it copies the new role onto the
    /// matching participant in every conference, so RoleChanged does not publish it back. The inner
    /// break only moves on to the next conference. Non-add operations change nothing.
    /// </summary>
    private void OnUserRoleChange( IClassRoom a_pClassRoom, IUser a_pUser, string a_strName, IStateList a_pStateList, StateOperation a_StateOperation )
    {
      #region Check if the state change was set by myself.
      if( a_pStateList.Creator.Equals( m_pMuUser ) == true )
      {
        return;
      }
      #endregion

      try
      {
        Mask( m_RoleChangedFromMask );
      
        if( a_StateOperation == StateOperation.SO_Add )
        {
          for( int indConference = 0; indConference < Conferences.Count; indConference++ )
          {	
	          for( int indParticipant = 0; indParticipant < Conferences[indConference].Participants.Count; indParticipant++ )
	          {
              if( Conferences[indConference].Participants[indParticipant].User != null )
              {
	              if( Conferences[indConference].Participants[indParticipant].User.Equals( a_pUser ) == true )
	              {
                  Conferences[indConference].Participants[indParticipant].Role = (Roles)Convert.ToInt32( a_pStateList.Value );
                  
                  break;
                }
              }	
	          }
          }
        }
      }
      finally
      {
        Unmask( m_RoleChangedFromMask );
      }
    }

    /// <summary>
    /// Follows the same pattern for audio mode. Under the mask, AudioModeChanged returns at once,
    /// so neither Block_Sending nor the state is rewritten by this update.
    /// </summary>
    private void OnUserAudioModeChange( IClassRoom a_pClassRoom, IUser a_pUser, string a_strName, IStateList a_pStateList, StateOperation a_StateOperation )
    {
      #region Check if the state change was set by myself.
      if( a_pStateList.Creator.Equals( m_pMuUser ) == true )
      {
        return;
      }
      #endregion

      try
      {
        Mask( m_AudioModeChangedFromMask );
    
        if( a_StateOperation == StateOperation.SO_Add )
        {
          for( int indConference = 0; indConference < Conferences.Count; indConference++ )
          {	
	          for( int indParticipant = 0; indParticipant < Conferences[indConference].Participants.Count; indParticipant++ )
	          {
              if( Conferences[indConference].Participants[indParticipant].User != null )
              {
	              if( Conferences[indConference].Participants[indParticipant].User.Equals( a_pUser ) == true )
	              {
                  Conferences[indConference].Participants[indParticipant].AudioMode = (AudioModes)Convert.ToInt32( a_pStateList.Value );
              
                  break;
                }
              }	
	          }
          }
        }
      }
      finally
      {
        Unmask( m_AudioModeChangedFromMask );
      }        
    }

    /// <summary>
    /// Acts only on the local user's own audio properties. The loops stop at the first participant
    /// of that user who is Speaking or a Chairman. A Speaking participant gets Block_Sending and
    /// the mode state reapplied through AudioModeChanged, and a Chairman is set to Speaking.
    /// Assigning Count to indConference together with break ends both loops, while other
    /// participants are passed over.
    /// </summary>
    private void OnUserAudioChange( IClassRoom a_pClassRoom, IUser a_pUser, string a_strName, IStateList a_pStateList, StateOperation a_StateOperation )
    {
      #region Check if the state change wasn't set by myself.
      if( a_pUser.Equals( m_pMuUser ) == false )
      {
        return;
      }
      #endregion
           
      try
      {
        if( a_StateOperation == StateOperation.SO_Add )
        {
          for( int indConference = 0; indConference < Conferences.Count; indConference++ )
          {	
	          for( int indParticipant = 0; indParticipant < Conferences[indConference].Participants.Count; indParticipant++ )
	          {
              if( Conferences[indConference].Participants[indParticipant].User != null )
              {
	              if( Conferences[indConference].Participants[indParticipant].User.Equals( a_pUser ) == true )
	              {
                  if( Conferences[indConference].Participants[indParticipant].AudioMode == AudioModes.Speaking )
                  {
                    // Reset the states.
		                AudioModeChanged( Conferences[indConference], Conferences[indConference].Participants[indParticipant] );
                    indConference = Conferences.Count;
                    break;
                  }
                  else if( Conferences[indConference].Participants[indParticipant].Role == Roles.Chairman )
                  {
                    Conferences[indConference].Participants[indParticipant].AudioMode = AudioModes.Speaking;
                    indConference = Conferences.Count;
                    break;
                  }
                }
              }	
	          }
          }
        }
      }
      catch( System.NullReferenceException )
      {
        // The current user has no audio.
      }
    }
  } // class ConferenceOwner
} // namespace RoundTableLogic

/*
 * Event payloads that tell whether a conference or a participant was added to or removed from its
 * list.
 */
namespace RoundTableLogic
{
  using System;

  public class ConferenceChangedEventArgs : EventArgs
  {
    public ConferenceChangedEventArgs( Conference a_Conference, bool a_Added )
    {
      Added = a_Added;
      
      Conference = a_Conference;
    }
    
    public Conference Conference;
    
    /// <summary>
    /// True when the conference was added and false for a removal, including each one reported by
    /// ConferenceList.Clear.
    /// </summary>
    public bool Added;
  } // class ConferenceChangedEventArgs

  public class ParticipantChangedEventArgs : EventArgs
  {
    public ParticipantChangedEventArgs( Participant a_Participant, bool a_Added )
    {
      Added = a_Added;
      
      Participant = a_Participant;
    }
    
    public Participant Participant;
    
    /// <summary>
    /// Conference hooks the participant's role and audio events when this is true and unhooks them
    /// when it is false.
    /// </summary>
    public bool Added;
  } // class ParticipantChangedEventarg
} // namespace RoundTableLogic

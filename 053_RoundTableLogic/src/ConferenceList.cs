/*
 * Keeps the conferences known locally and raises OnConferenceChanged with Added true after each
 * add and Added false for each removal; ConferenceOwner uses this to create or delete sessions.
 * IndexOf, Contains and Remove go through Conference.Equals, so any conference with the same name
 * matches.
 */
namespace RoundTableLogic
{
  using System;
  using System.Collections.Generic;
  
  public class ConferenceList
  {
    public event ConferenceChanged OnConferenceChanged;
    
    private List<Conference> m_cConferences;
    
    public ConferenceList()
    {
      m_cConferences = new List<Conference>();
    }

    public int IndexOf( Conference c )
    {
      return m_cConferences.IndexOf( c );
    }
    
    /// <summary>
    /// The conference is read before removal so the event can carry it. An out-of-range index
    /// throws before anything changes.
    /// </summary>
    public void RemoveAt( int i )
    {
      Conference c = m_cConferences[i];
      m_cConferences.RemoveAt( i );
    
      if( OnConferenceChanged != null )
      {
        OnConferenceChanged( this, new ConferenceChangedEventArgs( c, false ) );
      }
    }

    public Conference this[ int i ]
    {
      get
      {
        return m_cConferences[i];
      }
    }

    /// <summary>
    /// Reading Classroom throws InvalidOperationException for a key-only conference, so only
    /// classroom-bound conferences are added. Duplicate names are not rejected.
    /// </summary>
    public void Add( Conference c )
    {
      if( c.Classroom == null )
      {
        throw new System.InvalidOperationException();
      }
      
      m_cConferences.Add( c );

      if( OnConferenceChanged != null )
      {
        OnConferenceChanged( this, new ConferenceChangedEventArgs( c, true ) );
      }
    }

    /// <summary>
    /// Removal events fire for each conference while the list still holds them, and only when a
    /// handler is subscribed.
    /// </summary>
    public void Clear()
    {
      if( OnConferenceChanged != null )
      {
        int i;

        for( i = 0; i < m_cConferences.Count; i++ )
        {
          OnConferenceChanged( this, new ConferenceChangedEventArgs( m_cConferences[i], false ) );
        }
      }

      m_cConferences.Clear();
    }
    
    public bool Contains( Conference c )
    {
      return m_cConferences.Contains( c );
    }
    
    public void Remove( Conference c )
    {
      bool bRemoved = m_cConferences.Remove( c );
      
      if( bRemoved && OnConferenceChanged != null )
      {
        OnConferenceChanged( this, new ConferenceChangedEventArgs( c, false ) );
      }
    }

    public int Count
    {
      get
      {
        return m_cConferences.Count;
      }
    }
  } // class ConferenceList
} // namespace RoundTableLogic

using System;
using System.IO;
using System.Collections;

namespace SYNEVEL.FileUtility.Commands
{
  /// <summary>
  /// WatchEntry, contains data for a watch on a
  /// specific class and client
  /// </summary>
  class WatchEntry
  {
    #region Public properties

    /// <summary>
    /// Object to identify classroom
    /// </summary>
    public object Classroom;

    /// <summary>
    /// Object to identify destination
    /// </summary>
    public object Destination;

    /// <summary>
    /// Path to watch
    /// </summary>
    public string Path;

    #endregion Public properties

    #region Watch state

    /// <summary>
    /// The folder listning
    /// </summary>
    public FileInfo[] Snapshot;

    /// <summary>
    /// Array of clients
    /// </summary>
    public ArrayList Clients;

    #endregion Watch state

    #region Construction and destruction

    /// <summary>
    /// Constructor, sets the watch properties
    /// </summary>
    public WatchEntry(object a_Classroom, object a_Dest, string a_Path)
    {
      if((a_Classroom == null) || (a_Dest == null) || (a_Path == null))
        throw new ArgumentNullException("Add watch");
      /* Set properties */
      this.Classroom = a_Classroom;
      this.Destination = a_Dest;
      this.Path = a_Path;
      this.Snapshot = null;
      this.Clients = new ArrayList();
    }
    #endregion Construction and destruction

    #region Methods

    /// <summary>
    /// AddClient, adds a client to this watch
    /// </summary>
    /// <param name="a_Client">Client to add</param>
    public void AddClient(object a_Client)
    {
      /* Avoid duplicates */
      if(!this.Clients.Contains(a_Client))
      {
        /* Add */
        this.Clients.Add(a_Client);
      }
    }

    /// <summary>
    /// RemoveClient, removes a client from this watch
    /// </summary>
    /// <param name="a_Client">Client to remove</param>
    public void RemoveClient(object a_Client)
    {
      /* Make sure the item is removed */
      try
      {
        this.Clients.Remove(a_Client);
      }
      catch(Exception)
      {
        /* Ignore exception */
      }
    }

    /// <summary>
    /// Checks if this WatchEntry equals another
    /// </summary>
    /// <param name="o">Object to compare this instance to</param>
    /// <returns>true if classroom, destination and path are equal</returns>
    public override bool Equals(object o)
    {
      /* Check class type */
      if(o != null)
      {
        if(o.GetType().Equals(typeof(WatchEntry)))
        {
          /* Convert */
          WatchEntry data = o as WatchEntry;

          /* Check members */
          if(this.Classroom.Equals(data.Classroom) &&
            this.Destination.Equals(data.Destination) &&
            this.Path.Equals(data.Path))
          {
            /* Equal */
            return true;
          }
        }
      }

      /* Not equal */
      return false;
    }

    #endregion Methods

    #region Properties

    /// <summary>
    /// Count, gets the number of clients.
    /// </summary>
    public int Count
    {
      get
      {
        return this.Clients.Count;
      }
    }

    #endregion Properties

      /// <summary>
      /// Dispose, suppresses finalization of this instance.
      /// </summary>
      public void Dispose()
      {
          GC.SuppressFinalize(this);
      }
  }
}

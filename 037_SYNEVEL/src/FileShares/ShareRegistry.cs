using System;
using System.Collections;

namespace FileShares
{
  /// <summary>
  /// ShareRegistry, manages shared folders for all classrooms.
  /// The registry is used to fire events when shares are changed.
  /// </summary>
  class ShareRegistry
  {
    #region Member variables

    /// <summary>
    /// The folder share event handlers
    /// </summary>
    private SYNEVEL.FileUtility.FileUtilFolderShare shareChanged;

    /// <summary>
    /// The share list
    /// </summary>
    private ArrayList shares;

    /// <summary>
    /// Thread safe object
    /// </summary>
    private object syncRoot;

    #endregion Member variables

    #region Construction time

    public ShareRegistry()
    {
      this.shareChanged = null;
      this.syncRoot = new object();

      /* List of folders */
      this.shares = new ArrayList();
    }
    #endregion Construction time

    #region The folder shares

    /// <summary>
    /// AddShare, adds a folder share
    /// </summary>
    /// <param name="a_Share">Folder share configuration</param>
    public void AddShare(SYNEVEL.FileUtility.ShareItem a_Share)
    {
      System.Threading.Monitor.Enter(SerializationHelper.SharedState);
      try
      {
        /* Adjust path */
        a_Share.Path = NormalizePath(a_Share.Path);
        if(this.shares.Contains(a_Share))
        {
          /* Remove previous */
          this.RemoveShare(a_Share);
        }

        /* Add it */
        this.shares.Add(a_Share);

        /* Fire event */
        this.OnShareChanged(new SYNEVEL.FileUtility.FolderShareEventArgs(a_Share, false));
      }
      finally
      {
        System.Threading.Monitor.Exit(SerializationHelper.SharedState);
      }
    }

    /// <summary>
    /// RemoveShare, Removes and folder share
    /// </summary>
    /// <param name="a_Share">Share configuration to remove</param>
    public void RemoveShare(SYNEVEL.FileUtility.ShareItem a_Share)
    {
      System.Threading.Monitor.Enter(SerializationHelper.SharedState);
      try
      {
        /* Adjust path */
        a_Share.Path = NormalizePath(a_Share.Path);

        /* Find index */
        int idx = 
              this.shares.IndexOf(a_Share);
        if(idx != -1)
        {
          /* Remove it */
          this.shares.RemoveAt(idx);

          /* Fire event */
          this.OnShareChanged(new SYNEVEL.FileUtility.FolderShareEventArgs(a_Share, true));
        }
      }
      finally
      {
        System.Threading.Monitor.Exit(SerializationHelper.SharedState);
      }
    }

    /// <summary>
    /// RemoveAllShares, remove all registered shares
    /// </summary>
    public void RemoveAllShares()
    {
      System.Threading.Monitor.Enter(SerializationHelper.SharedState);
      try
      {
        /* Fire events */
        for(int i = this.shares.Count - 1;i >= 0;i--)
        {
          /* Get share */
          SYNEVEL.FileUtility.ShareItem share =
                (SYNEVEL.FileUtility.ShareItem)this.shares[i];

          /* Remove the event */
          this.shares.RemoveAt(i);

          /* Fire event */
          this.OnShareChanged(new SYNEVEL.FileUtility.FolderShareEventArgs(share, true));
        }
      }
      finally
      {
        System.Threading.Monitor.Exit(SerializationHelper.SharedState);
      }
    }

    /// <summary>
    /// FindShareByPath, gets a folder share configuration from a folder
    /// </summary>
    /// <param name="a_Shares">Shares to search</param>
    /// <param name="a_Path">Path to get share for</param>
    /// <returns>null if not found, otherwise the share configuration</returns>
    public SYNEVEL.FileUtility.ShareItem FindShareByPath(SYNEVEL.FileUtility.ShareItem[] a_Shares, string a_Path)
    {
      /* Should not happend */
      if(a_Shares == null)
      {
        return null;
      }

      /* Walk the shares */
      for(int i = 0;i < a_Shares.Length;i++)
      {
        /* Compare path */
        if(a_Shares[i].Path.Equals(a_Path))
        {
          /* Got it */
          return a_Shares[i];
        }
      }
      
      /* Share not found */
      return null;
    }

    /// <summary>
    /// FindShareByName, gets a folder share configuration from the share name
    /// </summary>
    /// <param name="a_Shares">Shares to search</param>
    /// <param name="a_ShareName">Name of share</param>
    /// <returns>null if not found, otherwise the share configuration</returns>
    public SYNEVEL.FileUtility.ShareItem FindShareByName(SYNEVEL.FileUtility.ShareItem[] a_Shares, string a_ShareName)
    {
      /* Should not happen */
      if(a_Shares == null)
      {
        return null;
      }

      /* Walk the shares */
      for(int i = 0;i < a_Shares.Length;i++)
      {
        /* Compare name */
        if(a_Shares[i].Name.Equals(a_ShareName))
        {
          /* Got it */
          return a_Shares[i];
        }
      }

      /* Share not found */
      return null;
    }

    /// <summary>
    /// FindMatchingShares, get the folder shares
    /// </summary>
    /// <param name="a_CompareObject">Compare object</param>
    /// <returns>Array of folder shares</returns>
    public SYNEVEL.FileUtility.ShareItem[] FindMatchingShares(SYNEVEL.FileUtility.ShareCompareObject a_CompareObject)
    {
      /* Create list of shares */
      ArrayList l_Shares = new ArrayList();
      System.Threading.Monitor.Enter(SerializationHelper.SharedState);
      try
      {
      IEnumerator loopMe = this.shares.GetEnumerator();

      if (loopMe.MoveNext())
      {
        do
        {
          /* Get the value */
          SYNEVEL.FileUtility.ShareItem item = (SYNEVEL.FileUtility.ShareItem)loopMe.Current;

          /* Match the shares */
          if (item.ContainsCompareObject(a_CompareObject))
          {
            l_Shares.Add(item);
          }
        }
        while (loopMe.MoveNext());
      }
      }
      finally
      {
        System.Threading.Monitor.Exit(SerializationHelper.SharedState);
      }
      
      /* Setup return value */
      SYNEVEL.FileUtility.ShareItem[] l_ReturnValue =
                      new SYNEVEL.FileUtility.ShareItem[l_Shares.Count];
      for (int i = 0;i < l_Shares.Count;i++)
        l_ReturnValue[i] = l_Shares[i] as SYNEVEL.FileUtility.ShareItem;

      return l_ReturnValue;
    }


    /// <summary>
    /// ContainsShare, checks if share is folder share
    /// </summary>
    /// <param name="a_Share">Share item</param>
    /// <returns>true if folder share</returns>
    public bool ContainsShare(SYNEVEL.FileUtility.ShareItem a_Share)
    {
      System.Threading.Monitor.Enter(SerializationHelper.SharedState);
      try
      {
        return this.shares.Contains(a_Share);
      }
      finally
      {
        System.Threading.Monitor.Exit(SerializationHelper.SharedState);
      }
    }


    /// <summary>
    /// NormalizePath,
    /// removes whitespaces and and slashes from the path end,
    /// then adds a single directory separator and returns the result
    /// </summary>
    /// <param name="a_Path">Path to adjust</param>
    /// <returns>Adjusted path</returns>
    public static string NormalizePath(string a_Path)
    {
      return a_Path.TrimEnd(new char[] { '\\', '/', ' ' }) + System.IO.Path.DirectorySeparatorChar;
    }

    #endregion The folder shares

    #region The event support

    /// <summary>
    /// The event
    /// </summary>
    public virtual event SYNEVEL.FileUtility.FileUtilFolderShare
            eventFolderShare
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add
      {
        shareChanged = (SYNEVEL.FileUtility.FileUtilFolderShare)System.Delegate.Combine(shareChanged, value);
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove
      {
        shareChanged = (SYNEVEL.FileUtility.FileUtilFolderShare)System.Delegate.Remove(shareChanged, value);
      }
    }


    /// <summary>
    /// OnShareChanged, notify listeners
    /// </summary>
    /// <param name="e">Event arguments</param>
    protected virtual void OnShareChanged(SYNEVEL.FileUtility.FolderShareEventArgs e)
    {
      /* Get temporary */
      SYNEVEL.FileUtility.FileUtilFolderShare l_Del = shareChanged;
      if(l_Del != null)
      {
        /* Invoke the event */
        l_Del(e);
      };

    }
      #endregion The event support

      /// <summary>
      /// Dispose, suppresses finalization of this instance.
      /// </summary>
      public void Dispose()
      {
          GC.SuppressFinalize(this);
      }
  }
}

using System;
using System.IO;
using System.Threading;
using SYNEVEL.FileUtility;
using System.Collections;
using App.FileTransfer;
using SYNEVEL.FileUtility.Commands;
using FileShares;

namespace Buffering
{
  /// <summary>
  /// FolderWatcher, monitors folders for changes
  /// and adjust the file system on clients
  /// </summary>
  class FolderWatcher
  {
    #region Member variables

    /// <summary>
    /// Run flag
    /// </summary>
    private bool runFlag;

    /// <summary>
    /// Thread safe object
    /// </summary>
    private object syncRoot;

    /// <summary>
    /// Class owner
    /// </summary>
    private IListenHandler owner;

    /// <summary>
    /// List of folders to watch
    /// </summary>
    private ArrayList entries;

    /// <summary>
    /// Interval for polling
    /// </summary>
    private int interval;

    /// <summary>
    /// Watcher thread object
    /// </summary>
    private Thread watcherThread;

    #endregion Member variables

    #region Construction time
    public FolderWatcher(IListenHandler a_Owner)
    {
      /* The class */
      this.owner = a_Owner;

      /* List */
      this.entries = new ArrayList();
      this.interval = 10000;
      
      /* Thread safe object */
      this.syncRoot = new object();
      this.runFlag = false;
    }
    #endregion Construction time

    #region Destruction time
    public void Dispose2()
    {
      /* Make sure we are shut down */
      this.Stop();

      /* Let the GC reclaim the list, if its still there */
      this.entries = null;
    }

    /// <summary>
    /// Dispose, suppresses finalization of this instance.
    /// </summary>
    public void Dispose()
    {
      GC.SuppressFinalize(this);
    }

    #endregion Destruction time

    #region Watching
    /// <summary>
    /// AddEntry, add a path to watch
    /// </summary>
    /// <param name="a_Classroom">Classroom to watch for</param>
    /// <param name="a_Dest">Destination client</param>
    /// <param name="a_Path">Path to watch</param>
    public void AddEntry(object a_Classroom, object a_Dest, string a_Path)
    {
      System.Threading.Monitor.Enter(this.syncRoot);
      try
      {
        /* The watch data */
        WatchEntry l_Watch = new WatchEntry(a_Classroom, a_Dest, a_Path);

        /* Avoid duplicates */
        if(!this.entries.Contains(l_Watch))
        {
          /* Add it */
          this.entries.Add(l_Watch);
        }
      }
      finally
      {
        System.Threading.Monitor.Exit(this.syncRoot);
      }
    }

    /// <summary>
    /// RemoveEntry, removes a watch from the list
    /// </summary>
    /// <param name="a_Classroom">Classroom</param>
    /// <param name="a_Dest">Destination</param>
    /// <param name="a_Path">path</param>
    public void RemoveEntry(object a_Classroom, object a_Dest, string a_Path)
    {
      System.Threading.Monitor.Enter(this.syncRoot);
      try
      {
        /* The watch data */
        WatchEntry l_Watch = new WatchEntry(a_Classroom, a_Dest, a_Path);

        /* Remove and ignore exceptions */
        try
        {
          this.entries.Remove(l_Watch);
        }
        catch(Exception)
        {
          /* Ignore */
        }
      }
      finally
      {
        System.Threading.Monitor.Exit(this.syncRoot);
      }
    }

    /// <summary>
    /// AddEntryClient, adds a client to a watch in the list
    /// </summary>
    /// <param name="a_Classroom">Classroom</param>
    /// <param name="a_Dest">Destination</param>
    /// <param name="a_Path">Path</param>
    /// <param name="a_Client">client to add</param>
    public void AddEntryClient(object a_Classroom, object a_Dest, string a_Path, object a_Client)
    {
      System.Threading.Monitor.Enter(this.syncRoot);
      try
      {
        /* The watch data */
        WatchEntry l_Watch = new WatchEntry(a_Classroom, a_Dest, a_Path);

        /* Get index */
        int idx = this.entries.IndexOf(l_Watch);
        if(idx != -1)
        {
          /* Add the client to the array */
          ((WatchEntry)this.entries[idx]).AddClient(a_Client);

          /* Start the thread */
          this.Start();
        }
      }
      finally
      {
        System.Threading.Monitor.Exit(this.syncRoot);
      }
    }

    /// <summary>
    /// RemoveEntryClient, removes a client from a watch
    /// </summary>
    /// <param name="a_Classroom">Classroom</param>
    /// <param name="a_Dest">Destination</param>
    /// <param name="a_Path">path</param>
    /// <param name="a_Client">Client to remove</param>
    public void RemoveEntryClient(object a_Classroom, object a_Dest, string a_Path, object a_Client)
    {
      bool l_Stop = false;
      System.Threading.Monitor.Enter(this.syncRoot);
      try
      {
        /* The watch data */
        WatchEntry l_Watch = new WatchEntry(a_Classroom, a_Dest, a_Path);

        /* Get index */
        int idx = this.entries.IndexOf(l_Watch);
        if(idx != -1)
        {
          /* Get reference to the WatchEntry */
          WatchEntry l_CurrentWatch = (WatchEntry)this.entries[idx];

          /* Remove client from the array */
          l_CurrentWatch.RemoveClient(a_Client);

          /* stop if no watch has clients left */
          if(l_CurrentWatch.Count == 0)
          {
            l_Stop = true;
            for(int i = 0;i < this.entries.Count;i++)
            {
              if(((WatchEntry)this.entries[i]).Count != 0)
                l_Stop = false;
            }
          }
        }
      }
      finally
      {
        System.Threading.Monitor.Exit(this.syncRoot);
      }

      if(l_Stop)
        this.Stop();
    }


    /// <summary>
    /// HasEntry, checks if path is watched
    /// </summary>
    /// <param name="a_Classroom">Classroom</param>
    /// <param name="a_Dest">Destination</param>
    /// <param name="a_Path">Path</param>
    /// <returns>true if the path is watched</returns>
    public bool HasEntry(object a_Classroom, object a_Dest, string a_Path)
    {
      System.Threading.Monitor.Enter(this.syncRoot);
      try
      {
        /* The watch data */
        WatchEntry l_Watch = new WatchEntry(a_Classroom, a_Dest, a_Path);
        return this.entries.Contains(l_Watch);
      }
      finally
      {
        System.Threading.Monitor.Exit(this.syncRoot);
      }
    }

    /// <summary>
    /// Interval, takes the polling interval
    /// </summary>
    public int Interval
    {
      get
      {
        System.Threading.Monitor.Enter(this.syncRoot);
        try
        {
            return this.interval;
        }
        finally
        {
          System.Threading.Monitor.Exit(this.syncRoot);
        }
      }
      set
      {
        System.Threading.Monitor.Enter(this.syncRoot);
        try
        {
          this.interval = value;
        }
        finally
        {
          System.Threading.Monitor.Exit(this.syncRoot);
        }
      }
    }
    #endregion Watching

    #region Thread methods

    /// <summary>
    /// The run flag
    /// </summary>
    private bool RunThread
    {
      get
      {
        System.Threading.Monitor.Enter(this.syncRoot);
        try
        {
          return this.runFlag;
        }
        finally
        {
          System.Threading.Monitor.Exit(this.syncRoot);
        }
      }
      set
      {
        System.Threading.Monitor.Enter(this.syncRoot);
        try
        {
          this.runFlag = value;
        }
        finally
        {
          System.Threading.Monitor.Exit(this.syncRoot);
        }
      }
    }

    /// <summary>
    /// Start, starts the watch thread
    /// </summary>
    private void Start()
    {
      System.Threading.Monitor.Enter(this.syncRoot);
      try
      {
        /* Check if already running */
        if(this.RunThread != true)
        {
          this.RunThread = true;

          /* Start checker */
          this.watcherThread = new Thread(new ThreadStart(this.ThreadRun));
          this.watcherThread.Priority = ThreadPriority.BelowNormal;

          /* Set the thread name for debug purpose */
          this.watcherThread.Name = "Folder watcher";

          /* Start it */
          this.watcherThread.Start();
        }
      }
      finally
      {
        System.Threading.Monitor.Exit(this.syncRoot);
      }
    }

    /// <summary>
    /// Stop, stops the watch thread
    /// </summary>
    private void Stop()
    {
      /* Take the thread under the lock, so that a Start in between gets a thread of its own */
      Thread l_Thread = null;
      bool l_Running;
      System.Threading.Monitor.Enter(this.syncRoot);
      try
      {
        l_Running = this.runFlag;
        if(l_Running)
        {
          /* Terminate thread */
          this.runFlag = false;
          l_Thread = this.watcherThread;

          /* Stop this */
          this.watcherThread = null;
        }
      }
      finally
      {
        System.Threading.Monitor.Exit(this.syncRoot);
      }

      if(l_Running)
      {
        /* Log */
        Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Stopping watcher thread");

        /* Join thread */
        if(l_Thread != null)
        {

          /* Wait for thread to finish for 500 ms */
          if (l_Thread.Join(500) == false)
          {
            /* Has not responded, so abort it */
            Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Watcher thread did not respond to terminate command, aborting");

            /* Abort thread */
            l_Thread.Abort();
          }
        }
      }
    }

    /// <summary>
    /// ThreadRun, thread starter
    /// </summary>
    private void ThreadRun()
    {
      /* Const */
      const bool c_UpdateClients = true;

      /* folder listning */
      FileInfo[] l_Files = null;

      /* Client list to cooperatively update */
      WatchEntry l_WatchData;
      int      l_Idx, l_Jdx;

      /* Used to detect change */
      bool     l_Changed;

      /* Arraylist */
      ArrayList l_Sharp;

      /* log */
      Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Watcher thread started");
      
      /* Setup vars, use a little memory, yes i know */
      l_Sharp = new ArrayList();
      
      /* While mommy tells us to do so */
      while(this.RunThread)
      {
        /* Sleep until we have to do something */
        int l_Elapsed = 0;

        /* Test run thread flag */
        if(this.RunThread)
        {
          /* Sleep in a cooperative manner */
          while (l_Elapsed < this.Interval)
          {
            /* Sleep in idle time */
            System.Threading.Thread.Sleep(100);

            /* Count */
            l_Elapsed += 100;

            /* Quick flag check */
            if (this.RunThread != true)
            {
              break;
            }
          }
        }

        /*
         * Get watch data
         */
        if(this.RunThread)
        {
          System.Threading.Monitor.Enter(this.syncRoot);
          try
          {
            l_Sharp.Clear();

            /* The modified clients */
            for(int i = 0;i < this.entries.Count;i++)
            {
              /* Get the current watch data */
              l_WatchData = this.entries[i] as WatchEntry;

              /* Get data */
              try
              {
                l_Files = FileList.Get(l_WatchData.Path);
              }
              catch(System.IO.IOException)
              {
                /* Ignore */
                l_Files = new FileInfo[0];
              }
              catch(System.UnauthorizedAccessException)
              {
                /* Ignore */
                l_Files = new FileInfo[0];
              }

              /* Check if there are any new files */
              FileInfo[] l_OldFiles = l_WatchData.Snapshot;

              /* Init check */
              l_Changed = false;

              /* Check if old files exist */
              if(l_OldFiles != null)
              {
                /* Compare count */
                if(l_Files.Length != l_OldFiles.Length)
                {
                  /* Changed */
                  l_Changed = true;
                }
                else
                {
                  /* Compare all file names */
                  for(int iFile = 0;iFile < l_Files.Length;iFile++)
                  {
                    if(
                      !l_Files[iFile].Name.Equals(l_WatchData.Snapshot[iFile].Name))
                      {
                        /* Changed */
                        l_Changed = true;
                        break;
                      }
                  }
                }
              }
              else
              {
                /* Changed */
                l_Changed = true;
              }

              /* Do we need to update? */
              if(l_Changed == c_UpdateClients)
              {
                /* Add to list */
                l_Sharp.Add(l_WatchData);
              }

              /* Sync, update the listing */
              l_WatchData.Snapshot = l_Files;

              /* Let other threads do some work */
              System.Threading.Thread.Sleep(1);
            }
          }
          finally
          {
            System.Threading.Monitor.Exit(this.syncRoot);
          }

          /*
           * Update clients
           */

          /* Late update, update all clients on that path at once */
          if(l_Sharp.Count > 0)
          {
            /* Make sure we can update */
            System.Threading.Monitor.Enter(SerializationHelper.SharedState);
            try
            {
              for(l_Jdx = 0;l_Jdx < l_Sharp.Count;l_Jdx++)
              {
                /* Get the current watch data */
                l_WatchData = l_Sharp[l_Jdx] as WatchEntry;

                /* Update clients */
                System.Threading.Monitor.Enter(this.syncRoot);
                try
                {
                  for(l_Idx = 0;l_Idx < l_WatchData.Clients.Count;l_Idx++)
                  {
                    /* Request a new listing for this client */
                    this.owner.RequestListen(
                      l_WatchData.Classroom,
                      l_WatchData.Destination,
                      l_WatchData.Clients[l_Idx],
                      l_WatchData.Path);
                  }
                }
                finally
                {
                  System.Threading.Monitor.Exit(this.syncRoot);
                }
              }
            }
            finally
            {
              System.Threading.Monitor.Exit(SerializationHelper.SharedState);
            }
          }
        }
      }

      /* log */
      Logger.LoggerClient.Log.LogInformation("File", "FILE: " + "Watcher thread stopped");
    }
    #endregion Thread methods
  }
}

/*
 * Runs a classroom poll feature on a shared state service, either as the tutor side that publishes
 * questions and tallies answers or as the student side that shows questions and sends back one
 * answer. The constructors hook named properties on the state service and route every change
 * through fUserPropertyChanged, which opens or closes a view, passes on language and
 * correct-answer changes, or recounts the answers. Each view is shown modally on its own thread
 * and is torn down when ShowDialog returns. Events from the views become property-bag writes or
 * removals on the local user, the target item in m_oClient, or the classroom, and that is how the
 * two sides talk.
 */
namespace PollQuery
{
  using System;
  using System.Collections;
  using System.Drawing;
  using System.Threading;
  using App.Host;

  //  PollQuery client library
  //  

  public class Client : IDisposable
  {

    //  Has this object been disposed of?
    //  

    private bool m_fDisposed;

    //  Constants
    //  
    //  Location of the data
    //    PollQueryClient/Source <User's Complete>  : The user who posted the questions
    //    PollQueryClient/Data <Collection>         : The collection of questions
    //    PollQueryClient/Answers/* <String>        : The user's answer
    //  (per question, based on their ID)
    //  

    private const string PN_POLLQUERY_CLIENT_SOURCE = "PollQueryClient/Source";

    /// <summary>
    /// Holds the SortedList of questions, stored on the tutor's own user and read back by students
    /// from the source user.
    /// </summary>
    private const string PN_POLLQUERY_CLIENT_DATA = "PollQueryClient/Data";

    private const string PN_POLLQUERY_CLIENT_ANSWERS = "PollQueryClient/Answers";

    /// <summary>
    /// Set on the target item by the tutor and hooked only in student mode, where it is passed to
    /// the open student view.
    /// </summary>
    private const string PN_POLLQUERY_CLIENT_CORRECTANSWER = "PollQueryClient/CorrectAnswer";

    //  State manager
    //  

    private IXVIRO.StateManager m_oIXVIRO;

    /// <summary>
    /// Taken from the state manager at construction; Dispose clears it along with the other state
    /// references.
    /// </summary>
    private IXVIRO.Events.IStateManagerEvents m_iIXVIRO;

    private IXVIRO.Objects.IClassRoom m_iClassRoom;

    private IXVIRO.Objects.IUser m_iLocalUser;

    //  The client's question source user
    //  

    private IXVIRO.Objects.IUser m_iSourceUser;

    /// <summary>
    /// Starts as a placeholder object; in tutor mode it is replaced by the value of the target
    /// property and then cast to IItem as the owner of shared states.
    /// </summary>
    private object m_oClient;

    //  The client tutor language
    //  

    private string m_sCulture;

    /// <summary>
    /// Last known form position, used to place each new view so that a reopened form does not jump
    /// back to the screen corner.
    /// </summary>
    private Point m_oLocation;

    //  Interface
    //  

    private ApplicationHost.TutorView m_fTutorView {
      get { return withEventsField_m_fTutorView; }
      // Detaches every handler from the old form before attaching them to the new one, so
      // assigning null detaches all of them and no form is hooked twice.
      set {
        if (withEventsField_m_fTutorView != null) {
          withEventsField_m_fTutorView.Closed -= new System.EventHandler(fFormClosedEventHandlerClosed);
          withEventsField_m_fTutorView.PollQueryRemoved -= new ApplicationHost.TutorView.PollQueryRemovedHandler(fPollQueryRemoved);
          withEventsField_m_fTutorView.PollQueryCreated -= new ApplicationHost.TutorView.PollQueryCreatedHandler(fPollQueryCreated);
          withEventsField_m_fTutorView.FormClosing -= new System.Windows.Forms.FormClosingEventHandler(fTutorFormClosingEventHandler);
          withEventsField_m_fTutorView.ViewCreated -= new ApplicationHost.TutorView.TutorViewCreatedHandler(fTutorViewCreatedEventHandler);
          withEventsField_m_fTutorView.CorrectAnswerSetToStudents -= new ApplicationHost.TutorView.CorrectAnswerSetHandler(fCorrectAnswerSetToStudentsEventHandler);
        }

        withEventsField_m_fTutorView = value;
        if (withEventsField_m_fTutorView != null) {
          withEventsField_m_fTutorView.Closed += new System.EventHandler(fFormClosedEventHandlerClosed);
          withEventsField_m_fTutorView.PollQueryRemoved += new ApplicationHost.TutorView.PollQueryRemovedHandler(fPollQueryRemoved);
          withEventsField_m_fTutorView.PollQueryCreated += new ApplicationHost.TutorView.PollQueryCreatedHandler(fPollQueryCreated);
          withEventsField_m_fTutorView.FormClosing += new System.Windows.Forms.FormClosingEventHandler(fTutorFormClosingEventHandler);
          withEventsField_m_fTutorView.ViewCreated += new ApplicationHost.TutorView.TutorViewCreatedHandler(fTutorViewCreatedEventHandler);
          withEventsField_m_fTutorView.CorrectAnswerSetToStudents += new ApplicationHost.TutorView.CorrectAnswerSetHandler(fCorrectAnswerSetToStudentsEventHandler);
        }
      }
    }

    private ApplicationHost.TutorView withEventsField_m_fTutorView;

    /// <summary>
    /// Student-side counterpart of m_fTutorView, with the same detach-then-attach rule for its
    /// three events.
    /// </summary>
    private ApplicationHost.StudentView m_fStudentView {
      get { return withEventsField_m_fStudentView; }
      set {
        if (withEventsField_m_fStudentView != null) {
          withEventsField_m_fStudentView.ViewCreated -= new ApplicationHost.StudentView.StudentViewCreatedHandler(fStudentViewCreatedEventHandler);
          withEventsField_m_fStudentView.PollAnswerAccepted -= new ApplicationHost.StudentView.PollAnswerAcceptedHandler(fPollAnswerAcceptedEventHandler);
          withEventsField_m_fStudentView.FormClosing -= new System.Windows.Forms.FormClosingEventHandler(fStudentFormClosingEventHandler);
        }

        withEventsField_m_fStudentView = value;
        if (withEventsField_m_fStudentView != null) {
          withEventsField_m_fStudentView.ViewCreated += new ApplicationHost.StudentView.StudentViewCreatedHandler(fStudentViewCreatedEventHandler);
          withEventsField_m_fStudentView.PollAnswerAccepted += new ApplicationHost.StudentView.PollAnswerAcceptedHandler(fPollAnswerAcceptedEventHandler);
          withEventsField_m_fStudentView.FormClosing += new System.Windows.Forms.FormClosingEventHandler(fStudentFormClosingEventHandler);
        }
      }
    }

    private ApplicationHost.StudentView withEventsField_m_fStudentView;

    //  Threading
    //  

    private Thread m_oTutorThread;

    /// <summary>
    /// Non-null while a student view thread exists; StartStudentThread uses it to allow only one
    /// such thread.
    /// </summary>
    private Thread m_oStudentThread;

    //  The client questions
    //  

    private SortedList m_oPollData;

    //  New and dispose
    //  

    [CLSCompliant(false)]
    public Client(IXVIRO.StateManager oIXVIRO, Point pLocation)
    {
      // Both constructors build the same state; this one always takes student mode by passing
      // false to New.
      m_oClient = new object();
      m_oPollData = new SortedList();
      //  Default constructor
      //  
      m_oIXVIRO = oIXVIRO;
      // WhoAmI fills m_iLocalUser through the ref argument, and the other handlers use that user
      // to decide which changes are meant for this client.
      m_iIXVIRO = m_oIXVIRO.Interface.Events;
      m_oIXVIRO.Interface.WhoAmI(ref m_iLocalUser);
      m_oLocation = pLocation;
      New(false);
    }

    /// <summary>
    /// Same as the other constructor, but tutorClient chooses which set of properties is hooked.
    /// </summary>
    [CLSCompliant(false)]
    public Client(IXVIRO.StateManager oIXVIRO, bool tutorClient, Point pLocation)
    {
      m_oClient = new object();
      m_oPollData = new SortedList();
      //  Default constructor
      //  
      m_oIXVIRO = oIXVIRO;
      m_iIXVIRO = m_oIXVIRO.Interface.Events;
      m_oIXVIRO.Interface.WhoAmI(ref m_iLocalUser);
      m_oLocation = pLocation;
      New(tutorClient);
    }

    /// <summary>
    /// Hooks three properties per mode: tutor mode watches the target, the language and every
    /// answer entry; student mode watches the source, the language and the correct answer.
    /// </summary>
    private void New(bool tutorClient)
    {
      //  Listen to the new IXVIRO source
      //  
      if (tutorClient) {
        // The literal "PollQuery/Language" hooked below is the same value as
        // Constants.PN_POLLQUERY_LANGUAGE, so it reaches that case in fUserPropertyChanged.
        m_oIXVIRO.Interface.Events.HookProperty(Constants.PN_POLLQUERY_TARGET, new IXVIRO.Events.IXVIROUserPropertyChanged(fUserPropertyChanged));
        m_oIXVIRO.Interface.Events.HookProperty("PollQuery/Language", new IXVIRO.Events.IXVIROUserPropertyChanged(fUserPropertyChanged));
        // The wildcard path matches each per-user answer entry under the answers prefix, so any
        // student's answer raises an event.
        m_oIXVIRO.Interface.Events.HookProperty(IXVIRO.Names.Concat(PN_POLLQUERY_CLIENT_ANSWERS, IXVIRO.Names.Wildcards._Any), new IXVIRO.Events.IXVIROUserPropertyChanged(fUserPropertyChanged));
      } else {
        m_oIXVIRO.Interface.Events.HookProperty(PN_POLLQUERY_CLIENT_SOURCE, new IXVIRO.Events.IXVIROUserPropertyChanged(fUserPropertyChanged));
        m_oIXVIRO.Interface.Events.HookProperty("PollQuery/Language", new IXVIRO.Events.IXVIROUserPropertyChanged(fUserPropertyChanged));
        m_oIXVIRO.Interface.Events.HookProperty(PN_POLLQUERY_CLIENT_CORRECTANSWER, new IXVIRO.Events.IXVIROUserPropertyChanged(fUserPropertyChanged));
      }
    }

    public void Dispose()
    {
      //  Implemented by IDisposable
      //  
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposes both views and unhooks all five property names whatever mode was used, then drops
    /// every state reference.
    /// </summary>
    private void Dispose(bool disposing)
    {
      // Set first, so any property event that arrives during or after teardown returns at once.
      m_fDisposed = disposing;
      if (disposing) {
        //  Clean up the forms explicitly. We don't want the garbage collector deleting them
        //  for us as this can cause cross-thread exceptions when the form is garbage collected
        //  from a non-GUI thread.
        //  
        if (m_fStudentView != null) {
          m_fStudentView.Dispose();
          m_fStudentView = null;
        }

        if (m_fTutorView != null) {
          m_fTutorView.Dispose();
          m_fTutorView = null;
        }

        // Unhook the IXVIRO
        //  
        if (m_oIXVIRO != null) {
          m_oIXVIRO.Interface.Events.UnhookProperty(PN_POLLQUERY_CLIENT_SOURCE, new IXVIRO.Events.IXVIROUserPropertyChanged(fUserPropertyChanged));
          m_oIXVIRO.Interface.Events.UnhookProperty("PollQuery/Language", new IXVIRO.Events.IXVIROUserPropertyChanged(fUserPropertyChanged));
          m_oIXVIRO.Interface.Events.UnhookProperty(Constants.PN_POLLQUERY_TARGET, new IXVIRO.Events.IXVIROUserPropertyChanged(fUserPropertyChanged));
          m_oIXVIRO.Interface.Events.UnhookProperty(PN_POLLQUERY_CLIENT_CORRECTANSWER, new IXVIRO.Events.IXVIROUserPropertyChanged(fUserPropertyChanged));
          m_oIXVIRO.Interface.Events.UnhookProperty(IXVIRO.Names.Concat(PN_POLLQUERY_CLIENT_ANSWERS, IXVIRO.Names.Wildcards._Any), new IXVIRO.Events.IXVIROUserPropertyChanged(fUserPropertyChanged));
        }
        // From here on m_oIXVIRO is null, so calling Culture's setter or any state-writing handler
        // would fail.
        m_oClient = null;
        m_iLocalUser = null;
        m_iSourceUser = null;
        m_iClassRoom = null;
        m_iIXVIRO = null;
        m_oIXVIRO = null;
      }
    }

    //  Events
    //  
    //  Event handler - User property changed.  
    //  

    private void fUserPropertyChanged(IXVIRO.Objects.IClassRoom a_pClassRoom, IXVIRO.Objects.IUser a_pUser, string a_strName, IXVIRO.Objects.IStateList a_pValue, IXVIRO.Enums.StateOperation a_StateOperation)
    {
      // Property events can keep arriving from the state service after Dispose, so the disposed
      // flag is checked before any field is touched.
      if (m_fDisposed)
      //  If we have been dispoed of then get out and don't do anything
      //  
      {
        return;
      }
      IXVIRO.Objects.IUser iSourceUser;
      SortedList oPollData;

      switch (a_strName) {
        // Student mode: the source property names the user who posted the questions.
        case PN_POLLQUERY_CLIENT_SOURCE:
          //  If this is for us
          //  
          if (a_pUser.Equals(m_iLocalUser)) {
            m_iClassRoom = a_pClassRoom;
            if (a_StateOperation == IXVIRO.Enums.StateOperation.Add) {
              // The value is the posting user, resolved through the classroom's user list before
              // its poll data is read.
              iSourceUser = (IXVIRO.Objects.IUser)a_pValue.Value;
              m_iSourceUser = a_pClassRoom.UserListInterface.GetUserInterface(iSourceUser);
              m_oPollData = (SortedList)m_iSourceUser.StateListInterface.GetProperty(PN_POLLQUERY_CLIENT_DATA);
              // The student view opens only when that user actually holds poll data; otherwise
              // nothing is shown.
              if (m_oPollData != null) {
                StartStudentThread();
              }
            }
            // Removing the source property closes any open student view.
            if (a_StateOperation == IXVIRO.Enums.StateOperation.Remove) {
              KillStudentResultView();
            }
          }
          break;
        // Tutor mode: the target property is set on the local user to start a poll session and
        // removed to end it.
        case Constants.PN_POLLQUERY_TARGET:
          //  If this is for us
          //  
          if (a_pUser.Equals(m_iLocalUser)) {
            m_iClassRoom = a_pClassRoom;
            if (a_StateOperation == IXVIRO.Enums.StateOperation.Add) {
              m_iSourceUser = a_pUser;
              // The target value becomes the item that later carries the source and correct-answer
              // states that students hook.
              m_oClient = a_pValue.Value;
              // Clears states left from an earlier session before the tutor view opens.
              RemoveTutorModeStates();
              StartTutorThread();
            }
            if (a_StateOperation == IXVIRO.Enums.StateOperation.Remove) {
              RemoveTutorModeStates();
              KillTutorResultView();
            }
          }
          break;
        case Constants.PN_POLLQUERY_LANGUAGE:
          // Only an Add pushes the culture into the open views; a Remove leaves their language as
          // it is.
          if (a_StateOperation == IXVIRO.Enums.StateOperation.Add) {
            if (m_fTutorView != null) {
              m_fTutorView.SetCulture(Culture);
            }
            if (m_fStudentView != null) {
              m_fStudentView.SetCulture(Culture);
            }
          }
          break;
        case PN_POLLQUERY_CLIENT_CORRECTANSWER:
          if (a_StateOperation == IXVIRO.Enums.StateOperation.Add) {
            if (m_fStudentView != null) {
              // The state value is turned into a string before it goes to the student view.
              m_fStudentView.SetCorrectAnswer(Convert.ToString(a_pValue.Value));
            }
          }
          break;
        default:
          // Any answer entry, compared by prefix without regard to case; each change recounts all
          // answers instead of adjusting one.
          if (a_strName.StartsWith(PN_POLLQUERY_CLIENT_ANSWERS, StringComparison.OrdinalIgnoreCase)) {
            //  If we have a view
            //  
            if (m_fTutorView != null) {
              oPollData = new SortedList();
              oPollData = GetAnswerResults();
              m_fTutorView.UpdateTabulatedResults(oPollData);
            }
          }
          break;
      }
    }

    //  Methods
    //  

    public string Culture {
      get {
        //  Get the language
        //  
        return m_sCulture;
      }
      // Writes the culture to the classroom state as well, so the language hook fires and every
      // client with a view updates it.
      set {
        //  Add the property to the collection
        //  
        m_sCulture = value;
        IXVIRO.Objects.PropertyBag oPropertyBag = new IXVIRO.Objects.PropertyBag();
        oPropertyBag.SetProperty(Constants.PN_POLLQUERY_LANGUAGE, m_sCulture);
        // Inherit is set so the language property is written with inheritance on.
        oPropertyBag.Inherit = true;
        m_oIXVIRO.CommonOperations.SetState(m_iClassRoom, m_iLocalUser, oPropertyBag);
      }
    }

    /// <summary>
    /// False when no tutor view exists, so a closed view and a hidden view give the same answer.
    /// </summary>
    public bool TutorViewVisible {
      get {
        //  Is the tutor view visible?
        //  

        if (m_fTutorView == null) {
          return false;
        }
        return m_fTutorView.Visible;
      }
    }

    /// <summary>
    /// Read only from the tutor view; with no tutor view it returns an empty string even if a
    /// student view is open.
    /// </summary>
    public string UserName {
      get {
        //  Return the username
        //  
        if (m_fTutorView != null) {
          return m_fTutorView.UserName;
        }
        return "";
      }
      set {
        //  Set the username
        //  
        if (m_fTutorView != null) {
          m_fTutorView.UserName = value;
        }
        if (m_fStudentView != null) {
          m_fStudentView.UserName = value;
        }
      }
    }

    public Point Location {
      get {
        //  Get the location
        //  
        return m_oLocation;
      }
      // The stored value is kept even with no view open, so the next view created uses it.
      set {
        //  Set the location
        //  
        m_oLocation = value;
        if (m_fTutorView != null) {
          m_fTutorView.SetLocation(m_oLocation);
        }
        if (m_fStudentView != null) {
          m_fStudentView.SetLocation(m_oLocation);
        }
      }
    }
    //  --- Tutor Methods
    //  

    private void TutorThreadStart()
    {
      //  The thread that shows the tutor forms
      //  (modal, must be own thread)
      //  
      if (m_fTutorView == null) {
        // TutorView gets the current culture and position at creation; later changes reach it
        // through SetCulture and SetLocation.
        ApplicationHost.TutorView fTutorView = new ApplicationHost.TutorView(Culture, m_oLocation);
        m_fTutorView = fTutorView;
        // ShowDialog blocks this thread until the form closes, which is why each view needs its
        // own thread.
        fTutorView.ShowDialog();
        fTutorView.Dispose();
        // Clearing the field after closing lets a later target Add open a new view.
        m_fTutorView = null;
      }

      //  Dispose of the thread
      //  
      if (m_oTutorThread != null) {
        // Clearing the thread field allows StartTutorThread to start a new thread next time.
        m_oTutorThread = null;
      }
    }

    private void KillTutorResultView()
    {
      //  Close the tutor form on its own thread
      //  
      ApplicationHost.TutorView fTutorView = m_fTutorView;
      // The form is copied to a local first, so the view thread setting the field to null does not
      // affect this check.
      if (fTutorView != null) {
        if (fTutorView.InvokeRequired) {
          try {
            // When called off the form's thread, this queues the same method on the form's own
            // thread, where the else branch then calls Close.
            fTutorView.BeginInvoke(new CloseTutorViewHandler(KillTutorResultView));
          } catch (InvalidOperationException) {
            //  The form's handle has already gone, so it is already closed
            //  
          }
        } else {
          // Closing the form ends ShowDialog in TutorThreadStart, which then disposes the form and
          // clears its fields.
          fTutorView.Close();
        }
      }
    }

    //  --- Student Methods
    //  

    private void StudentThreadStart()
    {
      //  The thread that shows the student forms
      //  (modal, must be own thread)
      //  
      if (m_fStudentView == null) {
        // The student view is built from the poll data read from the source user when the source
        // property was added.
        ApplicationHost.StudentView fStudentView = new ApplicationHost.StudentView(m_oPollData, Culture, m_oLocation);
        m_fStudentView = fStudentView;
        fStudentView.ShowDialog();
        fStudentView.Dispose();
        m_fStudentView = null;
      }

      //  Dispose of the thread
      //  
      if (m_oStudentThread != null) {
        m_oStudentThread = null;
      }
    }

    /// <summary>
    /// Works like KillTutorResultView: it moves itself to the form's thread, then closes the form
    /// so StudentThreadStart can finish.
    /// </summary>
    private void KillStudentResultView()
    {
      //  Close the student form on its own thread
      //  
      ApplicationHost.StudentView fStudentView = m_fStudentView;
      if (fStudentView != null) {
        if (fStudentView.InvokeRequired) {
          try {
            fStudentView.BeginInvoke(new CloseStudentViewHandler(KillStudentResultView));
          } catch (InvalidOperationException) {
            //  The form's handle has already gone, so it is already closed
            //  
          }
        } else {
          fStudentView.Close();
        }
      }
    }

    //  --- Thread Methods
    //  

    private void StartTutorThread()
    {
      //  Start the thread that will run the tutor view
      //  

      if ((m_oTutorThread != null))
      //  if there's another thread that's being started, then don't worry about it
      //  
      {
        return;
      }
      // The thread field is set before Start, so a second call during startup sees it and returns.
      m_oTutorThread = new Thread(new ThreadStart(TutorThreadStart));
      m_oTutorThread.Start();
    }

    private void StartStudentThread()
    {
      //  Start the thread that will run the student view
      //  
      if ((m_oStudentThread != null))
      //  if there's another thread that's being started, then don't worry about it
      //  
      {
        return;
      }
      m_oStudentThread = new Thread(new ThreadStart(StudentThreadStart));
      m_oStudentThread.Start();
    }

    /// <summary>
    /// Counts the answers stored under every user except the source user. For example, answers A, A
    /// and NA give A=2, NA=1 and a Count of 3.
    /// </summary>
    private SortedList GetAnswerResults()
    {
      //  Returns a sorted list where the list has the number of responses per answer in the
      //  Constants.AnswerChoices array
      //  
      IXVIRO.Objects.IUser iUser;
      IXVIRO.Objects.IStateList oStateList;
      string sValue;
      string sList;
      int iValue;
      int iCounter;
      int iX;
      int iY;
      int iCount;
      SortedList oReturn = new SortedList();

      iCount = 0;
      // Walks the user list by index from last to first.
      for (iX = m_iClassRoom.UserListInterface.Count - 1; iX >= 0; iX--) {
        iUser = m_iClassRoom.UserListInterface.GetUserInterface(iX);
        //  The user who posted the questions has no answers, so skip them
        //  
        if ((iUser != null) && !iUser.Equals(m_iSourceUser)) {
          oStateList = iUser.StateListInterface.GetStateInterface(PN_POLLQUERY_CLIENT_ANSWERS);
          if (oStateList == null) {
            continue;
          }
          // Count adds every answer entry, including values that match no choice, so it can be
          // larger than the sum of the tallies.
          iCount += oStateList.Count;
          for (iY = 0; iY <= oStateList.Count - 1; iY++) {
            sValue = Convert.ToString(oStateList.GetStateListInterface(iY).Value);
            // A key is added to the result only once some answer matches it, so choices nobody
            // picked are left out.
            for (iCounter = 0; iCounter <= Constants.AnswerChoices.GetLength(0) - 1; iCounter++) {
              sList = Constants.AnswerChoices[iCounter];
              if (sValue.Equals(sList)) {
                if (!oReturn.ContainsKey(sList)) {
                  oReturn.Add(sList, 0);
                }
                iValue = Convert.ToInt32(oReturn[sList]) + 1;
                oReturn[sList] = iValue;
              }
            }
            // The "NA" literal matches Constants.NoAnswer, the value ResetAnswerStates writes to
            // every student.
            if (sValue.Equals("NA")) {
              if (!oReturn.ContainsKey("NA")) {
                oReturn.Add("NA", 0);
              }
              iValue = Convert.ToInt32(oReturn["NA"]) + 1;
              oReturn["NA"] = iValue;
            }
          }
        }
      }

      // Added after the loop with Add, so it would throw if an answer had been stored under the
      // key "Count".
      oReturn.Add(Constants.CountKey, iCount);
      return oReturn;
    }

    /// <summary>
    /// Removes the four tutor-mode properties from both the target item and the local user.
    /// </summary>
    private void RemoveTutorModeStates()
    {
      IXVIRO.Objects.PropertyBag oPropertyBag = new IXVIRO.Objects.PropertyBag();

      oPropertyBag = new IXVIRO.Objects.PropertyBag();
      oPropertyBag.SetProperty(PN_POLLQUERY_CLIENT_SOURCE, null);
      oPropertyBag.SetProperty(PN_POLLQUERY_CLIENT_CORRECTANSWER, null);
      oPropertyBag.SetProperty(PN_POLLQUERY_CLIENT_ANSWERS, null);
      oPropertyBag.SetProperty(PN_POLLQUERY_CLIENT_DATA, null);
      oPropertyBag.Inherit = true;
      oPropertyBag.SessionsInherit = true;
      oPropertyBag.VisibleToAll = true;
      // m_oClient must already hold an IItem, which is true only after a target Add.
      m_oIXVIRO.CommonOperations.RemoveState(m_iClassRoom, (IXVIRO.Objects.IItem)m_oClient, oPropertyBag);
      m_oIXVIRO.CommonOperations.RemoveState(m_iClassRoom, m_iLocalUser, oPropertyBag);
    }

    private void fTutorFormClosingEventHandler(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
      //  Move the location so that the form is not recreated in the top left corner of the screen
      //  the next time it opens
      //  
      m_oLocation = m_fTutorView.Location;
    }

    //  --- Other Methods
    //  

    private void fPollQueryCreated(SortedList oPollData)
    {
      //  Add the 'source' data, and the display data
      //  
      IXVIRO.Objects.PropertyBag oProperty1;

      //  Data of the polls we are sending out
      //  
      IXVIRO.Objects.PropertyBag oProperty2 = new IXVIRO.Objects.PropertyBag();

      // The questions are placed on the tutor's own user and made visible to all, so students can
      // read them from the source user.
      oProperty1 = new IXVIRO.Objects.PropertyBag();
      oProperty1.SetProperty(PN_POLLQUERY_CLIENT_DATA, oPollData);
      oProperty1.Inherit = true;
      oProperty1.VisibleToAll = true;
      //  This must be visible to all, because when the instructor first signs on, his state is not updated,
      //  it is passed to all clients
      //  
      m_oIXVIRO.CommonOperations.SetState(m_iClassRoom, m_iLocalUser, oProperty1);
      // Setting the source on the target item is what fires each student's source hook and opens
      // their view.
      oProperty2.SetProperty(PN_POLLQUERY_CLIENT_SOURCE, m_iLocalUser.Simple);
      oProperty2.Inherit = true;
      oProperty2.SessionsInherit = true;
      m_oIXVIRO.CommonOperations.SetState(m_iClassRoom, (IXVIRO.Objects.IItem)m_oClient, oProperty2);
      // Answers are reset after the new poll is published, so the tally starts with every student
      // at "NA".
      ResetAnswerStates();
    }

    private void ResetAnswerStates()
    {
      //  Clear the answers
      //  

      IXVIRO.Objects.IUser iUser;
      IXVIRO.Objects.PropertyBag oProperty;

      for (int iX = m_iClassRoom.UserListInterface.Count - 1; iX >= 0; iX--) {
        iUser = m_iClassRoom.UserListInterface.GetUserInterface(iX);
        if ((iUser != null) && !iUser.Equals(m_iSourceUser)) {
          oProperty = new IXVIRO.Objects.PropertyBag();
          // Each answer key is the answers prefix, a slash and the user's ToString, the same form
          // used by fPollAnswerAcceptedEventHandler.
          oProperty.SetProperty(PN_POLLQUERY_CLIENT_ANSWERS + "/" + iUser.ToString(), "NA");
          oProperty.Inherit = true;
          oProperty.VisibleToAll = true;
          m_oIXVIRO.CommonOperations.SetState(m_iClassRoom, iUser, oProperty);
        }
      }
    }

    /// <summary>
    /// Raised by the tutor view when a poll is removed; clears the shared session states.
    /// </summary>
    private void fPollQueryRemoved()
    {
      //  Remove our state for the question
      //  
      RemoveTutorModeStates();
    }

    /// <summary>
    /// After clearing session states, also removes the top-level PollQuery property from both the
    /// local user and the classroom.
    /// </summary>
    private void fFormClosedEventHandlerClosed(object sender, System.EventArgs e)
    {
      //  Remove our state for the question
      //  
      RemoveTutorModeStates();
      //  Remove our view state
      //  
      IXVIRO.Objects.PropertyBag oPropertyBag = new IXVIRO.Objects.PropertyBag();
      oPropertyBag.SetProperty(Constants.PN_POLLQUERY, null);
      oPropertyBag.Inherit = true;
      oPropertyBag.SessionsInherit = true;
      oPropertyBag.VisibleToAll = true;
      m_oIXVIRO.CommonOperations.RemoveState(m_iClassRoom, m_iLocalUser, oPropertyBag);
      m_oIXVIRO.CommonOperations.RemoveState(m_iClassRoom, m_iClassRoom, oPropertyBag);
    }

    /// <summary>
    /// Writing to the target item reaches every student that hooked the correct-answer property.
    /// </summary>
    private void fCorrectAnswerSetToStudentsEventHandler(string sCorrectAnswer)
    {
      IXVIRO.Objects.PropertyBag oPropertyBag = new IXVIRO.Objects.PropertyBag();

      oPropertyBag.SetProperty(PN_POLLQUERY_CLIENT_CORRECTANSWER, sCorrectAnswer);
      oPropertyBag.Inherit = true;
      oPropertyBag.SessionsInherit = true;
      oPropertyBag.VisibleToAll = true;
      m_oIXVIRO.CommonOperations.SetState(m_iClassRoom, (IXVIRO.Objects.IItem)m_oClient, oPropertyBag);
    }

    /// <summary>
    /// Marks on the local user that a tutor view now exists.
    /// </summary>
    private void fTutorViewCreatedEventHandler()
    {
      //  Request the polls
      //  
      IXVIRO.Objects.PropertyBag oPropertyBag = new IXVIRO.Objects.PropertyBag();

      oPropertyBag.SetProperty(Constants.PN_POLLQUERY_VIEWEXISTS, true);
      m_oIXVIRO.CommonOperations.SetState(m_iClassRoom, m_iLocalUser, oPropertyBag);
    }

    private void fPollAnswerAcceptedEventHandler(string sAnswer)
    {
      //  Accept a poll answer
      //  

      IXVIRO.Objects.PropertyBag oPropertyBag = new IXVIRO.Objects.PropertyBag();

      // Stored on the local user under its own key, which fires the tutor's wildcard answers hook
      // and a recount.
      oPropertyBag.SetProperty(PN_POLLQUERY_CLIENT_ANSWERS + "/" + m_iLocalUser.ToString(), sAnswer);
      oPropertyBag.Inherit = true;
      oPropertyBag.VisibleToAll = true;
      m_oIXVIRO.CommonOperations.SetState(m_iClassRoom, m_iLocalUser, oPropertyBag);
    }

    /// <summary>
    /// Saves the student form's position and then removes the ViewExists flag from the local user.
    /// </summary>
    private void fStudentFormClosingEventHandler(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
      //  Move the location so that the form is not recreated in the top left corner of the screen
      //  the next time it opens
      //  
      m_oLocation = m_fStudentView.Location;
      IXVIRO.Objects.PropertyBag oPropertyBag = new IXVIRO.Objects.PropertyBag();

      oPropertyBag.Inherit = true;
      oPropertyBag.VisibleToAll = true;
      oPropertyBag.SetProperty(Constants.PN_POLLQUERY_VIEWEXISTS, false);
      m_oIXVIRO.CommonOperations.RemoveState(m_iClassRoom, m_iLocalUser, oPropertyBag);
    }

    //  Form specific code
    //  
    private void fStudentViewCreatedEventHandler()
    {
      // Student version of the ViewExists flag, set to true with inheritance and made visible to
      // all.
      IXVIRO.Objects.PropertyBag oProperty = new IXVIRO.Objects.PropertyBag();

      oProperty.Inherit = true;
      oProperty.VisibleToAll = true;
      oProperty.SetProperty(Constants.PN_POLLQUERY_VIEWEXISTS, true);
      m_oIXVIRO.CommonOperations.SetState(m_iClassRoom, m_iLocalUser, oProperty);
    }
    /// <summary>
    /// Parameterless delegates so the Kill methods can be queued on a form's thread with
    /// BeginInvoke.
    /// </summary>
    private delegate void CloseTutorViewHandler();
    private delegate void CloseStudentViewHandler();
  }

}
//  namespace

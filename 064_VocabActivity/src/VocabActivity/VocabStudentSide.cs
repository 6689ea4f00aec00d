/*
 * Runs the student's side of a vocabulary test. When a TestInfo state is added, it is deserialized
 * and shown in a TesterForm. Closing that form sends a TestResult to the creator of that state,
 * and a TestResult received later is shown in a ResultsForm. The forms, pTutor and pClassRoom are
 * shared state: the state handler sets them and the close handler reads them. Close closes the
 * forms, waits on and closes test_helper, then unhooks both events.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using BinarySerialization;
using IXVIRO;
using IXVIRO.Enums;
using IXVIRO.Events;
using IXVIRO.Objects;
using VocabActivity.Common;

namespace VocabActivity
{
	public class VocabStudentSide
	{
		#region Data members

		/// <summary>
		/// Each handler and disposal method passes itself to test_helper.Invoke and returns when
		/// Invoke reports true, so its body runs only on a call where Invoke reports false.
		/// </summary>
		InvokeHelper	test_helper;

		/// <summary>
		/// Set when a tester form opens, so the finished result goes back to the state's creator in
		/// that classroom.
		/// </summary>
		IClassRoom		pClassRoom;
		IUser			pTutor;

		TesterForm		form_test;
		ResultsForm		form_results;

		IStateManager	ixviro;

		#endregion

		#region Constructor

		public VocabStudentSide(IStateManager _ixviro)
		{
			test_helper = new InvokeHelper();
			ixviro = _ixviro;

			form_test = null;
			form_results = null;

			if (ixviro.Events != null)
			{
				ixviro.Events.HookProperty( States.TestInfo, new IXVIROUserPropertyChanged(User_eventStateChanged) );
			}

			if (ixviro.Events != null)
			{
				ixviro.CommonOperationsInterface.Events.eventUserObjectReceived += new IXVIROUserObjectReceived(testInterface_eventUserObjectReceived);
			}
		}

		/// <summary>
		/// The new delegate instances wrap the same method and target as the hooked ones, so they
		/// compare equal and the unhook matches.
		/// </summary>
		~VocabStudentSide()
		{
			if (ixviro.Events != null)
			{
				ixviro.Events.UnhookProperty( States.TestInfo, new IXVIROUserPropertyChanged(User_eventStateChanged) );
			}

			if (ixviro.Events != null)
			{
				ixviro.CommonOperationsInterface.Events.eventUserObjectReceived -= new IXVIROUserObjectReceived(testInterface_eventUserObjectReceived);
			}
		}

		public void Close()
		{
			CloseForms();

			test_helper.WaitAll();
			test_helper.Close();

			if (ixviro.Events != null)
			{
				ixviro.Events.UnhookProperty( States.TestInfo, new IXVIROUserPropertyChanged(User_eventStateChanged) );
				ixviro.CommonOperationsInterface.Events.eventUserObjectReceived -= new IXVIROUserObjectReceived(testInterface_eventUserObjectReceived);
			}
		}

		#endregion

		#region Activity control

		delegate void DisposeTesterHandler();

		public void CloseForms()
		{
			DisposeTesterForm();
			DisposeResultsForm();
		}

		public void DisposeTesterForm()
		{
			if (test_helper.Invoke( new DisposeTesterHandler(DisposeTesterForm) ))
				return;

			if (form_test != null)
			{
				form_test.Close();
				form_test = null;
			}
		}

		delegate void DisposeResultsHandler();

		public void DisposeResultsForm()
		{
			if (test_helper.Invoke( new DisposeResultsHandler(DisposeResultsForm) ))
				return;

			if (form_results != null)
			{
				form_results.Close();
				form_results = null;
			}
		}

		#endregion

		#region IXVIRO Handler

		delegate void ObjectReceivedHandler( IUser a_pFrom, IClassRoom a_pClassRoom, object a_pObject );

		void testInterface_eventUserObjectReceived( IUser a_pFrom, IClassRoom a_pClassRoom, object a_pObject )
		{
			if (test_helper.Invoke( new ObjectReceivedHandler(testInterface_eventUserObjectReceived), 
									a_pFrom, a_pClassRoom, a_pObject ))
				return;

			TestResult result = a_pObject as TestResult;

			if (result == null)
				return;

			// Any open results form is closed and replaced, so only the most recently received
			// result is shown.
			CloseResultsForm();
			form_results = new ResultsForm(null, true);

			form_results.AddTestResult( a_pFrom, result );
			form_results.Show();
		}

		delegate void StateChangedHandler( IClassRoom c, IUser u, string name, IStateList state, StateOperation oper );

		void User_eventStateChanged( IClassRoom c, IUser u, string name, IStateList state, StateOperation oper )
		{
			if (test_helper.Invoke( new StateChangedHandler(User_eventStateChanged), c, u, name, state, oper ))
				return;

			if (oper == StateOperation.Add)
			{
				// The state value is a TestInfo serialized to bytes; a value that does not come
				// back as a TestInfo is ignored.
				TestInfo test = BinarySerializer.DeserializeFromBytes( state.Value as byte[] ) as TestInfo;

				if (test == null)
					return;

				// A different test Id replaces the open form, while the same Id leaves it as is;
				// e.g. a repeated Add for test 5 while test 5 is shown does nothing.
				if (form_test != null && form_test.Info != null && form_test.Info.Id != test.Id)
				{
					DisposeTesterForm();
				}

				if (form_test == null)
				{
					pTutor		= state.Creator;
					pClassRoom	= c;

					form_test = new TesterForm();

					form_test.FormClosed += new FormClosedEventHandler(form_test_FormClosed);
					form_test.SetTestInfo(test);
					form_test.Show();
				}
			}

			// Closing raises FormClosed, whose handler collects the answers and sends them.
			if (oper == StateOperation.Remove)
			{
				if (form_test != null)
				{
					form_test.Close();
				}
			}
		}

		void CloseResultsForm()
		{
			if (form_results != null)
			{
				form_results.Close();
			}
		}

		void form_test_FormClosed( object sender, FormClosedEventArgs e )
		{
			// Returns without sending anything when there is no live form or no classroom has been
			// recorded.
			if (form_test == null || form_test.IsDisposed || pClassRoom == null || ixviro == null)
			{
				return;
			}

			TestResult results = form_test.GetTestResult();
			form_test = null;
			// The classroom is looked up again by name, and the student's own user is resolved
			// within its user list, so StudentName comes from that classroom's "name" property for
			// this user.
			IClassRoom classRoom = ixviro.GetClassRoomInterface( pClassRoom.Name );

			if (classRoom == null)
			{
				return;
			}

			IUser pMe = null;

			ixviro.WhoAmI( ref pMe );

			pMe = ((IUserListOwner)classRoom).UserListInterface.GetUserInterface( pMe );

			if (pMe == null)
				return;

			results.StudentName = ((IStateListOwner)pMe).StateListInterface.GetProperty("name") as string;

			form_test = null;

			// The result goes to pTutor, the creator of the TestInfo state that opened the form.
			ixviro.CommonOperationsInterface.SendObject( pClassRoom, pTutor, results );
		}
		#endregion
	}
}

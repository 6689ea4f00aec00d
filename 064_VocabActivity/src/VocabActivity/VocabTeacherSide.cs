/*
 * Runs the teacher's side of a vocabulary test. Start can trim the word list to a random subset,
 * opens a ResultsForm, stores a TestSession in list_start and publishes the TestInfo as classroom
 * state. Results that students send back are added to the matching session and its form. The
 * form's events end the test by removing the state, return each student's own result to that
 * student, or raise EndActivity. Sessions are found by test Id, except in End and EndTest, which
 * match on classroom and item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ActivityData;
using BinarySerialization;
using IXVIRO;
using IXVIRO.Events;
using IXVIRO.Objects;
using VocabActivity.Common;

namespace VocabActivity
{
	public class VocabTeacherSide
	{
		#region Data Members

		/// <summary>
		/// Each public or handler method passes itself to test_helper.Invoke and runs its body only
		/// on a call where Invoke reports false.
		/// </summary>
		InvokeHelper			test_helper;
		/// <summary>
		/// Lookups use IndexOf with a TestSession built from an Id alone, so matching depends on
		/// how TestSession defines equality.
		/// </summary>
		List<TestSession>		list_start;
		IStateManager			ixviro;
		EndActivityHandler		callback;

		#endregion

		#region Constructor

		public VocabTeacherSide(IStateManager _ixviro)
		{
			test_helper = new InvokeHelper();
			ixviro = _ixviro;
			list_start = new List<TestSession>();

			if (ixviro.Events != null)
			{
				ixviro.CommonOperationsInterface.Events.eventUserObjectReceived += new IXVIROUserObjectReceived(testInterface_eventUserObjectReceived);
			}
		}

		~VocabTeacherSide()
		{
		}

		public void Close()
		{
			test_helper.WaitAll();
			test_helper.Close();

			if (ixviro.Events != null)
			{
				ixviro.CommonOperationsInterface.Events.eventUserObjectReceived -= new IXVIROUserObjectReceived(testInterface_eventUserObjectReceived);
			}
		}

		#endregion

		#region IXVIRO Handler

		delegate void ObjectReceivedHandler( IUser a_pFrom, IClassRoom a_pClassRoom, object a_pObject );

		void testInterface_eventUserObjectReceived( IUser a_pFrom, IClassRoom a_pClassRoom, object a_pObject )
		{
			if (test_helper.Invoke( new ObjectReceivedHandler(testInterface_eventUserObjectReceived), a_pFrom, a_pClassRoom, a_pObject ))
				return;

			TestResult result = a_pObject as TestResult;
			// A result whose Id matches no started session is dropped.
			int id = result != null ? list_start.IndexOf(new TestSession(result.Id)) : -1;

			if (result != null && id != -1)
			{
				TestSession thisAnswers = list_start[id];

				// Dictionary.Add throws if this sender already has a result in the session.
				thisAnswers.Results.Add(a_pFrom, result);
				thisAnswers.Form.AddTestResult( a_pFrom, result );

				ShowResultsForm( thisAnswers.Info );
			}
		}

		#endregion

		#region IVocabTeacher implementation
		
		delegate void StartActivityHandler( IClassRoom pClassRoom, IItem teacher, TestInfo pTestInfo );

		public void Start( IClassRoom pClassRoom, IItem teacher, TestInfo info )
		{
			// Any session for the same classroom and item is ended first, which closes its form
			// and removes its state.
			End( pClassRoom, teacher );

			if (test_helper.Invoke( new StartActivityHandler(Start), pClassRoom, teacher, info ))
				return;

			TestSession answers = new TestSession();

			answers.Info		= info;
			answers.ClassRoom	= pClassRoom;
			answers.Item		= teacher;
			answers.Results = new Dictionary<IUser,TestResult>();
			// A nonzero Random trims a new TestInfo built from info. The loop bound is read from
			// info, and each pass removes a word at a random index of the new list; with 10 words
			// and Random 4, the bound is 6.
			if (answers.Info.Random != 0)
			{
				answers.Info = new TestInfo(answers.Info);

				Random rand = new Random((int)DateTime.Now.Ticks);

				for (int i = 0; i < info.Words.Count - info.Random; ++i)
				{
					answers.Info.Words.RemoveAt( rand.Next(answers.Info.Words.Count) );
				}

				// info now refers to the trimmed TestInfo, so the form and the published state
				// both use the reduced list.
				info = answers.Info;
			}
			
			answers.Form = new ResultsForm( info, false );

			IUserListOwner listOwner = teacher as IUserListOwner;

			if (listOwner != null)
			{
				// One less than the item's user count, or -1 when the item has no user list.
				answers.Form.StudentCount = listOwner.UserListInterface.Count - 1;
			}
			else
			{
				answers.Form.StudentCount = -1;
			}

			answers.Form.ShowToStudents += new ResultsForm.ShowToStudentsHandler(pResultsForm_ShowToStudents);
			answers.Form.EndTest += new ResultsForm.EndTestHandler(pResultsForm_EndTest);
			answers.Form.EndActivity += new ResultsForm.EndActivityHandler(pResultsForm_EndActivity);

			// An equal session that is already stored is replaced by the new one.
			if (list_start.Contains(answers))
			{
				list_start.Remove(answers);
			}

			list_start.Add(answers);

			IPropertyBag global = new PropertyBag();

			global.SetProperty( States.TestInfo, BinarySerializer.SerializeToBytes( info ) );

			if (ixviro.CommonOperationsInterface != null)
			{
				ixviro.CommonOperationsInterface.SetState( pClassRoom, teacher, global );
			}
		}

		public event EndActivityHandler EndActivity
		{
			add
			{
				// Adding and removing handlers both lock on this instance.
				lock (this)
					callback = (EndActivityHandler)Delegate.Combine(callback, value);
			}
			remove
			{
				lock (this)
					callback = (EndActivityHandler)Delegate.Remove(callback, value);
			}
		}

		public delegate void EndActivityHandler( IClassRoom pClassRoom, IItem teacher, TestInfo info );

		void pResultsForm_EndActivity( TestInfo test )
		{
			// The callback receives the stored session's classroom and item together with the test
			// passed from the form.
			int id = list_start.IndexOf(new TestSession(test.Id));

			if (id == -1)
				return;
			
			TestSession answer = list_start[id];

			if (callback != null)
				callback( answer.ClassRoom, answer.Item, test );
		}

		void pResultsForm_EndTest( TestInfo test )
		{
			int id = list_start.IndexOf( new TestSession(test.Id));

			if (id != -1)
			{
				TestSession answer = list_start[id];

				IPropertyBag global = new PropertyBag();

				// Only the state is removed; the session stays in list_start, so results that
				// arrive later still reach its form.
				global.SetProperty( States.TestInfo, null );

				if (ixviro.CommonOperationsInterface != null)
				{
					ixviro.CommonOperationsInterface.RemoveState( answer.ClassRoom, answer.Item, global );
				}
			}
		}

		delegate void CloseResultFormHandler( TestInfo info );

		public void CloseResultForm( TestInfo info )
		{
			if (test_helper.Invoke( new CloseResultFormHandler(CloseResultForm), info ))
				return;

			int id = list_start.IndexOf( new TestSession(info.Id) );

			if (id != -1)
			{
				TestSession answer = list_start[id];

				if (answer.Form.Visible)
				{
					answer.Form.Close();
				}
			}
		}
		
		delegate void ShowResultsHandler( TestInfo info );

		public void ShowResultsForm( TestInfo info )
		{
			if (test_helper.Invoke( new ShowResultsHandler(ShowResultsForm), info ))
				return;

			int id = list_start.IndexOf( new TestSession(info.Id) );

			if (id != -1)
			{
				TestSession answer = list_start[id];

				if (!answer.Form.Visible)
				{
					answer.Form.Show();
				}

				// The form is brought to front even when already visible, so each new result
				// raises it.
				answer.Form.BringToFront();
			}
		}

		void pResultsForm_ShowToStudents( TestInfo test )
		{
			TestSession handler = new TestSession(test.Id);
			int id = list_start.IndexOf( handler );

			if (id == -1)
				return;

			handler = list_start[id];

			// Each student gets back only the result that student sent.
			foreach ( KeyValuePair<IUser, TestResult> user in handler.Results )
			{
				ixviro.CommonOperationsInterface.SendObject( handler.ClassRoom, user.Key, user.Value );
			}
		}

		delegate void ItemActionHandler( IClassRoom pClassRoom, IItem teacher );

		public void End( IClassRoom pClassRoom, IItem teacher )
		{
			if (test_helper.Invoke( new ItemActionHandler(End), pClassRoom, teacher ))
				return;

			int id = -1;

			// Only the first session matching both the classroom and the item is handled.
			for (int i = 0; i < list_start.Count; ++i)
			{
				if (list_start[i].ClassRoom.Equals(pClassRoom) &&
					list_start[i].Item.Equals(teacher))
				{
					id = i;
					break;
				}
			}

			if (id == -1)
				return;

			TestSession answers = list_start[id];
			// Unlike EndTest, this closes the form, removes the state and drops the session from
			// list_start.
			answers.Form.Close();
			
			IPropertyBag global = new PropertyBag();

			global.SetProperty( States.TestInfo, null );

			ixviro.CommonOperationsInterface.RemoveState( pClassRoom, teacher, global );

			list_start.RemoveAt( id );
		}

		public void EndTest( IClassRoom pClassRoom, IItem teacher )
		{
			if (test_helper.Invoke( new ItemActionHandler(EndTest), pClassRoom, teacher ))
				return;
			
			int id = -1;

			for (int i = 0; i < list_start.Count; ++i)
			{
				if (list_start[i].ClassRoom.Equals(pClassRoom) && 
					list_start[i].Item.Equals(teacher))
				{
					id = i;
					break;
				}
			}

			if (id == -1)
				return;

			TestSession answers = list_start[id];
			// The form's EndTestPublic does the ending; the session and its state are not changed
			// here.
			answers.Form.EndTestPublic();
		}

		#endregion

	}
}

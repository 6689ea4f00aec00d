/*
 * Keeps two sorted lists, one of subtitles ordered by begin time and one of their begin and end
 * actions ordered by time, and replays those actions against wall-clock time. Loading and export
 * both go through SubRipParser. Play finds the next action from the current position and arms a
 * one-shot timer. Each TimerEvent reports the fired action to the observer set with SetOwner and
 * arms the timer for the following action, so playback runs as a chain of timers.
 * m_LastCheckTimeMs holds the tick count at which media time zero fell, and Play, Pause and
 * TimerEvent use it to convert tick counts to media time.
 */
using System.Collections.Generic;
using System.Threading;
using System;

namespace NSubtitles
{
	public class CSubtitles
	{
		//
		//	Public interface
		//
		public CSubtitles () {
			Initialize ();
		}

		public CSubtitles (string filename) {
			Initialize ();
			
			//
			//	Load Subtitle File
			//	Parse It
			//
			List<Subtitle> list = SubRipParser.ParseSrtFile (filename);
			foreach (Subtitle s in list) {
				// Each subtitle is a key in the subtitle list and adds both of its actions to the
				// action list, so the action list holds two entries per subtitle.
				m_SubtitleList.Add (s, s);
				m_ActionList.Add (s.Begin, s.Begin);
				m_ActionList.Add (s.End, s.End);
			}
		}

		/// <summary>
		/// Starts with empty lists and a paused state at time zero. The comparers are kept in
		/// fields so that Remove can rebuild the lists with the same ordering.
		/// </summary>
		private	void Initialize () {
			m_ActionComparer = new SubtitleActionComparer ();
			m_SubtitleComparer = new SubtitleComparer ();
			m_ActionList = new SortedList<SubtitleAction, SubtitleAction> (m_ActionComparer);
			m_SubtitleList = new SortedList<Subtitle, Subtitle> (m_SubtitleComparer);
			m_Observer = null;
			m_BeginTimer = null;
			m_CurrentTimeMs = 0;
			m_LastCheckTimeMs = 0;
			m_NextActionIndex = 0;
			m_State = state.Paused;
		}

		public void Add (Subtitle subtitle) {
			//
			//	Insert in SubtitleList
			//
			m_SubtitleList.Add (subtitle, subtitle);
			m_ActionList.Add (subtitle.Begin, subtitle.Begin);
			m_ActionList.Add (subtitle.End, subtitle.End);
		}

		public void Add (long begin, long end, string text) {
			Subtitle s = new Subtitle (begin, end, text);

			//
			//	Insert in SubtitleList
			//
			m_SubtitleList.Add (s, s);
			m_ActionList.Add (s.Begin, s.Begin);
			m_ActionList.Add (s.End, s.End);
		}

		public void Insert (CSubtitles subtitles) {
			//
			//	Insert every item from CSUbtitles structure
			//
			for (int i = 0; i < subtitles.Count; i++) {
				Add (subtitles[i]);
			}
		}

		/// <summary>
		/// Only the two lists and their comparers are replaced; the timer, state and next action
		/// index keep their values.
		/// </summary>
		public void RemoveAll () {
			m_ActionComparer = new SubtitleActionComparer ();
			m_SubtitleComparer = new SubtitleComparer ();
			m_ActionList = new SortedList<SubtitleAction, SubtitleAction> (m_ActionComparer);
			m_SubtitleList = new SortedList<Subtitle, Subtitle> (m_SubtitleComparer);
		}

		/// <summary>
		/// Rebuilds both lists rather than removing in place, because a subtitle's two actions sit
		/// at unrelated positions in the action list. index counts positions in the subtitle list,
		/// so index 1 of subtitles beginning at 2000, 5000 and 9000 drops the one at 5000, and an
		/// index outside the list removes nothing.
		/// </summary>
		public void Remove (int index) {
			//
			//	Save all items
			//
			SortedList<Subtitle, Subtitle> preservedSubtitleList = m_SubtitleList;

			//
			//	Clear lists
			//
			m_ActionList = new SortedList<SubtitleAction, SubtitleAction> (m_ActionComparer);
			m_SubtitleList = new SortedList<Subtitle, Subtitle> (m_SubtitleComparer);
			
			//
			//	Insert back all items, except the one we don't want
			//
			int i = 0;

			for (i = 0; i < preservedSubtitleList.Count; i++) {
				Subtitle s = preservedSubtitleList.Keys[i];
				if (i != index)
					Add (s);
			}
		}

		public Subtitle GetByIndex (int index) {
			return (m_SubtitleList.Keys[index]);
		}

		public Subtitle this[int index] {
			get {
				return (m_SubtitleList.Keys[index]);
			}
		}

		public int Count {
			get {
				return (m_SubtitleList.Keys.Count);
			}
		}

		public void SetOwner (SubtitleOwnerIface me) {
			m_Observer = me;
		}

		public void ExportToSubRipFile (string filename) {
			List<Subtitle> subtitles = new List<Subtitle> ();

			//
			//	SortedList to List
			//
			for (int i = 0; i < m_SubtitleList.Count; i++) {
				subtitles.Add (m_SubtitleList.Keys[i]);
			}
			
			SubRipParser.WriteFile (filename, subtitles);
		}

		//
		//	Public interface for playing
		//
		public void Seek (long milliseconds_from_beginning) {
			// Cancels any pending action timer but leaves m_State and m_NextActionIndex alone; the
			// new position only takes effect when Play recomputes the index.
			if (m_BeginTimer != null)
				m_BeginTimer.Change (Timeout.Infinite, Timeout.Infinite);

			m_CurrentTimeMs =  milliseconds_from_beginning;
		}

		public void Play () {

			//Media player will raise an exception
			// and crashes if ComputeNextActionIndex
			// if bad...
			//
			try {
				m_NextActionIndex = ComputeNextActionIndex (m_CurrentTimeMs);
			}
			
			catch (ArgumentOutOfRangeException) {
				return ;
			}
			
			//
			//	Outside the scope of subtitle
			//	Do nothing
			//
			if (m_NextActionIndex == -1)
				return;


			// An index of -1 above means every action lies before the position, so nothing is
			// scheduled. Example: position 3000 ms at tick 100000 gives an anchor of 97000, and an
			// action at 5000 ms then waits 5000 - (100000 - 97000) = 2000 ms, with at least 10 ms.
			long now = GetTickCount ();
			m_LastCheckTimeMs = now - m_CurrentTimeMs;

			Thread.Sleep (50);
			
			//
			//	Mandatory info
			//
			SubtitleAction action = m_ActionList.Keys[m_NextActionIndex];
			m_State = state.Playing;
			// The index moves past the action being armed, so TimerEvent continues from the one
			// after it.
			m_NextActionIndex++;

			long timer = action.Time - (now - m_LastCheckTimeMs);
			if (timer < 10)
				timer = 10;
			
			//
			//	Start the timer
			//
			RegisterTimer (timer, action);
		}

		public void Pause () {
			m_State = state.Paused;
			if (m_BeginTimer != null)
				m_BeginTimer.Change (Timeout.Infinite, Timeout.Infinite);
			// Stores the position as ticks elapsed since the anchor, so a later Play resumes from
			// there.
			m_CurrentTimeMs = GetTickCount () - m_LastCheckTimeMs;
		}

		public void Stop () {
			m_State = state.Paused;
			Seek (0);
			m_NextActionIndex = 0;
			m_CurrentTimeMs = 0;
		}
		
		//
		//	Observer (player) implemented interface
		//
		public void TimerEvent (System.Object stateInfo) {
			// Runs on a timer thread and does nothing unless playing, so a timer that fires after
			// Pause or Stop reports nothing. The fired action's time becomes the current position
			// before the observer is called.
			if (m_State == state.Playing) {
				SubtitleAction Taction = (SubtitleAction)stateInfo;

				//
				//	Memorize Current duration
				//
				m_CurrentTimeMs = Taction.Time;

				//
				//	Report to observer
				//
				if (m_Observer != null)
					m_Observer.SubtitleActionCallback (Taction.Action, Taction.Subtitle.GetText ());


				//
				//	Repeat until we find an event to wait for
				//
				bool repeat = true;
				// Walks forward through the action list. It skips an end action that directly
				// follows a begin with different text, which is the end of an earlier overlapping
				// subtitle, and arms the timer for the first action not skipped. Past the last
				// action the chain stops.
				while (repeat) {
					//
					//	If we're still in a valid range...
					//
					if (m_NextActionIndex < m_ActionList.Keys.Count &&
						m_NextActionIndex >= 0) {
						System.Diagnostics.Trace.WriteLine ("CSubtitles.TimerEvent: NextActionIndex: " + m_NextActionIndex);
						SubtitleAction NextTaction = m_ActionList.Keys[m_NextActionIndex];
						m_NextActionIndex++;

						//
						//	Skip the end of another subtitle that directly follows a begin
						//
						if ((NextTaction.Subtitle.GetText ().CompareTo (Taction.Subtitle.GetText ()) != 0 &&
							NextTaction.Action == SubtitleActionE.SubtitleEnd && Taction.Action == SubtitleActionE.SubtitleBegin) == false) {

							//
							//	Check again if the media player is still on time
							//	
							//	
							//	We need to be exact !
							//
							long now = GetTickCount ();
							// The delay is measured from the anchor rather than from the last
							// firing, so timer lateness does not add up across actions. Overdue
							// actions are armed at 10 ms.
							long timer = NextTaction.Time - (now - m_LastCheckTimeMs);
							if (timer < 10)
								timer = 10;
							
							//
							//	Register another Timer
							//
							RegisterTimer (timer, NextTaction);

							//
							//	Exit we have to wait for this event !
							//
							repeat = false;
						}
					} else {
						repeat = false;
					}
				}
			}
		}

		//
		//	Privates
		//
		private	void RegisterTimer (long millis, SubtitleAction action) {
			// Keeps one live timer: the previous one is disposed before a one-shot timer (period
			// -1) is created with the action as its state.
			if (m_BeginTimer != null)
				m_BeginTimer.Dispose ();
			m_BeginTimer = new Timer (TimerEvent, action, millis, -1);
		}

		private	long GetTickCount () {
			long milliseconds = 0;
			milliseconds = System.Environment.TickCount;
			return (milliseconds);
		}

		private enum state {
			Paused,
			Playing
		};
		private state		m_State;
		private SortedList<SubtitleAction, SubtitleAction>	m_ActionList;
		private SortedList<Subtitle, Subtitle>				m_SubtitleList;
		private SubtitleActionComparer						m_ActionComparer;
		private SubtitleComparer							m_SubtitleComparer;
		private SubtitleOwnerIface							m_Observer;
		private long										m_CurrentTimeMs;
		private Timer										m_BeginTimer;
		private long										m_LastCheckTimeMs;
		private int											m_NextActionIndex;

		/// <summary>
		/// Finds the first action whose time is at or after the position, then steps back one if
		/// that action is an end, so resuming inside a subtitle shows its begin again. Example:
		/// with Begin 1000 and End 4000, position 2000 stops at the end (index 1) and returns 0.
		/// </summary>
		private int ComputeNextActionIndex (long milliseconds) {
			int i = 0;
			while (i < m_ActionList.Keys.Count &&
				milliseconds > m_ActionList.Keys[i].Time) {
				i++;
			}

			if (i == m_ActionList.Keys.Count)
				i = -1;
			else {
				if (m_ActionList.Keys [i].Action == SubtitleActionE.SubtitleEnd)
					i--;
			}

			return (i);
		}
	}
}

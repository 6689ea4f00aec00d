using ButtonToggleControl;

using System;

namespace PlayerControl
{
	/// <summary>
	///    Used for any Event of the Player.
	/// </summary>
	public class MyEventArgs : EventArgs
	{
		/// <summary>
		///    Setting or getting the type of the Event.
		/// </summary>
		public EventTypePlayer Event {
			get { return _eventType; }
			set { _eventType = value; }
		}

		/// <summary>
		///    Setting or getting the control which the event happened for.
		/// </summary>
		public ControlType Control {
			get { return _localControl; }
			set { _localControl = value; }
		}

		/// <summary>
		///    Setting or getting a parameter connected to the event.
		/// </summary>
		public long Parameter {
			get { return _localParameter; }
			set { _localParameter = value; }
		}

		/// <summary>
		///    Setting or getting a table containing Filenames connected to the event.
		/// </summary>
		public string[] FileNames {
			get { return _localStringTable; }
			set {
				_localStringTable = new string[value.Length];
				_localStringTable = value;
			}
		}

		/// <summary>
		///    Setting or getting the ToggleEvent of a ButtonToggleControl.
		/// </summary>
		public EventTypeButton EventButton {
			get { return _buttonEventType; }
			set { _buttonEventType = value; }
		}

		/// <summary>
		///    Setting or getting the before enabled Status of the Audio Graph Mode.
		/// </summary>
		public bool AudioGraphEnabled {
			get { return _enableAudioGraph; }
			set { _enableAudioGraph = value; }
		}

		/// <summary>
		///    Setting or getting the before enabled Status of the Instructions.
		/// </summary>
		public bool InstructionsEnabled {
			get { return _enableInstructions; }
			set { _enableInstructions = value; }
		}

		/// <summary>
		///    Setting or getting the before enabled Status of the Subtitles.
		/// </summary>
		public bool SubtitlesEnabled {
			get { return _enableSubtitles; }
			set { _enableSubtitles = value; }
		}

		/// <summary>
		///    Setting or getting the before enabled Status of the Exercise.
		/// </summary>
		public bool ExerciseEnabled {
			get { return _enableExercise; }
			set { _enableExercise = value; }
		}

		/// <summary>
		///    Setting or getting the before enabled Status of the WWW Recorder.
		/// </summary>
		public bool WWWRecEnabled {
			get { return _enableWWWRec; }
			set { _enableWWWRec = value; }
		}

		/// <summary>
		///    Setting or getting the before enabled Status of the AUX Recorder.
		/// </summary>
		public bool AuxRecEnabled {
			get { return _enableAuxRec; }
			set { _enableAuxRec = value; }
		}

		/// <summary>
		///    Setting or getting the before enabled Status of the Microphone Recorder.
		/// </summary>
		public bool MicRecEnabled {
			get { return _enableMicRec; }
			set { _enableMicRec = value; }
		}


		//
		// Constructors
		//
		/// <summary>
		///    Used to initialize the MyEventArgs class.
		/// </summary>
		/// <param name="type">
		///    Type of the event (UpDown, KeyDown, KeyUp, ...).
		/// </param>
		/// <param name="localControl">
		///    Control, which the event occured for.
		/// </param>
		/// <param name="localParameter">
		///    Parameter which is connected to the event.
		/// </param>
		public MyEventArgs (EventTypePlayer type, ControlType localControl, long localParameter)
		{
			_eventType = type;
			_localControl = localControl;
			_localParameter = localParameter;
			_localStringTable = null;
			_buttonEventType = ButtonToggleControl.EventTypeButton.None;
		}

		/// <summary>
		///    Used to initialize the MyEventArgs class.
		/// </summary>
		/// <param name="type">
		///    Type of the event (MouseDown, MouseUp, ...).
		/// </param>
		/// <param name="localControl">
		///    Control, which the event occured for.
		/// </param>
		/// <param name="localStringTable">
		///    Table of strings which is connected to the event.
		/// </param>
		public MyEventArgs (EventTypePlayer type, ControlType localControl, string[] localStringTable)
		{
			_eventType = type;
			_localControl = localControl;
			_localStringTable = new string[localStringTable.Length];
			_localStringTable = localStringTable;
			_buttonEventType = ButtonToggleControl.EventTypeButton.None;
		}

		/// <summary>
		///    Used to initialize the MyEventArgs class.
		/// </summary>
		/// <param name="type">
		///    Type of the event: ToggleEvent.
		/// </param>
		/// <param name="localControl">
		///    Control, which the event occured for.
		/// </param>
		/// <param name="evBtn">
		///    Type of the ButtonEvent.
		/// </param>
		public MyEventArgs (EventTypePlayer type, ControlType localControl, EventTypeButton evBtn)
		{
			this._eventType = type;
			this._localControl = localControl;
			this._buttonEventType = evBtn;
		}

		//
		// Members
		//
		private EventTypePlayer _eventType;
		private ControlType _localControl;
		private long _localParameter;
		private string[] _localStringTable;
		private EventTypeButton _buttonEventType;
		private bool _enableAudioGraph;
		private bool _enableInstructions;
		private bool _enableSubtitles;
		private bool _enableExercise;
		private bool _enableWWWRec;
		private bool _enableAuxRec;
		private bool _enableMicRec = true;
	}
}

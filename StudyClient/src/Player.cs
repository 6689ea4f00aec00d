using System;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using BasicDisplayControl;
using BitmapBmpLibraryControl;
using GraphDisplayControl;
using IXVIRO;
using IXVIRO.Objects;
using IXVIRO.OperationInterfaces;
using NCommon;
using SYNEVEL;
using VisualPlayer;

// The player tests open the player form as the word does.
[assembly: InternalsVisibleTo("Player.Tests")]

namespace StudyClient
{
	/// <summary>
	/// The word "player &lt;lesson file&gt;": the lesson opens in the player form, plays with the student recorded
	/// beside it, and the student's recording is saved beside the lesson.
	/// </summary>
	static class Player
	{
		public static bool StartActivity(string a_strActivity, string[] a_Args, StateManager a_IXVIRO, IClassRoom a_Room)
		{
			if (a_strActivity != "player")
				return false;
			new PlayerForm(a_IXVIRO.PlayerOperations, a_IXVIRO.MultimediaClient, Path.GetFullPath(a_Args[0])).Show();
			return true;
		}
	}

	/// <summary>
	/// The player form: the player controls (008) show the position and the levels of the program and the
	/// student's track; the player windows (063) show the annotations as the timeline reaches them.
	/// </summary>
	class PlayerForm : Form
	{
		enum Step { Loading, Recording, Saving, Done }

		readonly IPlayerOperations m_Player;
		readonly string m_strLesson;
		readonly CtrlDisplayBasic m_Basic = new CtrlDisplayBasic();
		readonly CtrlDisplayGraph m_Graph = new CtrlDisplayGraph();
		readonly CVisualPlayer m_Visual = new CVisualPlayer();
		readonly Timer m_Timer = new Timer();
		Step m_Step = Step.Loading;
		TGraphData m_Program;
		volatile bool m_bCreated, m_bProgramEnded, m_bSaved;

		public PlayerForm(IPlayerOperations a_Player, SYNEVELMultimediaClient a_Client, string a_strLesson)
		{
			m_Player = a_Player;
			m_strLesson = a_strLesson;
			Text = "Player - " + Path.GetFileName(a_strLesson);
			ClientSize = new Size(325, 246);
			StartPosition = FormStartPosition.Manual;
			Location = new Point(500, 50);
			m_Graph.Location = new Point(0, 123);
			Controls.Add(m_Basic);
			Controls.Add(m_Graph);
			BitmapBmpControl images = new BitmapBmpControl();
			m_Basic.SetControlImage(DBControlType.CurPosUpper, images.GetImage(BitmapLibrary.PlayerPointerPlayUpUE), images.GetImage(BitmapLibrary.PlayerPointerPlayUpUH),
				images.GetImage(BitmapLibrary.PlayerPointerPlayUpUP), images.GetImage(BitmapLibrary.PlayerPointerPlayUpUD));
			m_Basic.SetControlImage(DBControlType.CurPosLower, images.GetImage(BitmapLibrary.PlayerPointerPlayDownUE), images.GetImage(BitmapLibrary.PlayerPointerPlayDownUH),
				images.GetImage(BitmapLibrary.PlayerPointerPlayDownUP), images.GetImage(BitmapLibrary.PlayerPointerPlayDownUD));
			m_Graph.SetProperty(DGControlProperty.CursorUpper, images.GetImage(BitmapLibrary.PlayerPointerPlayUpUE), images.GetImage(BitmapLibrary.PlayerPointerPlayUpUH),
				images.GetImage(BitmapLibrary.PlayerPointerPlayUpUP), images.GetImage(BitmapLibrary.PlayerPointerPlayUpUD));
			m_Graph.SetProperty(DGControlProperty.CursorLower, images.GetImage(BitmapLibrary.PlayerPointerPlayDownUE), images.GetImage(BitmapLibrary.PlayerPointerPlayDownUH),
				images.GetImage(BitmapLibrary.PlayerPointerPlayDownUP), images.GetImage(BitmapLibrary.PlayerPointerPlayDownUD));
			m_Graph.ForeColor = Color.Red;
			m_Visual.Open(this);
			m_Visual.ShowSubtitle = true;
			m_Visual.ShowNote = true;

			a_Client.m_ePlayerAnnotationCallback += delegate(TAnnotationCallType a_Type, ref TAnnotation a_Annotation)
			{
				TAnnotation annotation = a_Annotation;
				Console.WriteLine("Annotation " + a_Type + " " + annotation.iId + " " + annotation.iType + " " + annotation.iData);
				if (a_Type == TAnnotationCallType.ECreated)
					m_bCreated = true;
				BeginInvoke((MethodInvoker)delegate { m_Visual.HandleAnnotations(new PlayerAnnotationEventArgs(a_Type, annotation)); });
				return 0;
			};
			a_Client.m_ePlayerEventCallback += delegate(TEventCallback a_Event)
			{
				Console.WriteLine("Player event " + a_Event);
				if (a_Event == TEventCallback.EventCallback_DataUpdate)
					m_bSaved = true;
				return 0;
			};
			a_Client.m_ePlayerTimelineInfo += delegate(TimelineInfo a_Info)
			{
				if (a_Info.iLength > 0 && a_Info.iPosition >= a_Info.iLength)
					m_bProgramEnded = true;
			};
			m_Timer.Interval = 200;
			m_Timer.Tick += delegate { Tick(); };
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			TError error = TError.ENoError;
			m_Player.SetPropertyString(TProperty.PropertyString_Filepath, m_strLesson);
			m_Player.EventCall(TEventCall.EventCall_Load, ref error);
			Console.WriteLine("Opening " + m_strLesson + ": " + error);
			m_Timer.Start();
		}

		/// <summary>Shows the position and the levels, and takes the lesson on: record once it is open, save once it has played.</summary>
		void Tick()
		{
			TError error = TError.ENoError;
			long position = 0;
			m_Player.GetPropertyInt(TProperty.PropertyInt_CurrentPosition, ref position);
			if (m_Program.iData == null)
			{
				m_Player.GetGraphData(ref m_Program);
				if (m_Program.iData != null)
					m_Graph.SetProperty(DGControlProperty.GraphDataProgram, m_Program);
			}
			m_Basic.SetControlProperty(DBControlType.CurrentTimeLabel, DBControlProperty.CurrentTime, string.Format("{0:00}:{1:00}", position / 60000, position / 1000 % 60));
			if (m_Program.iData != null && m_Program.iPeriod > 0)
			{
				m_Basic.SetControlProperty(DBControlType.BothCurPos, DBControlProperty.Position, (position - m_Program.iStartPos) * 100000 / m_Program.iPeriod);
				m_Graph.SetProperty(DGControlProperty.CurrentPositionGraph, position);
			}
			switch (m_Step)
			{
				case Step.Loading:
					if (m_bCreated && m_Program.iData != null)
					{
						m_Player.EventCall(TEventCall.EventCall_Record, ref error);
						Console.WriteLine("Playing and recording: " + error);
						m_Step = Step.Recording;
					}
					break;
				case Step.Recording:
					TGraphData student = new TGraphData();
					m_Player.GetStudentTrackGraphData(ref student);
					if (student.iData != null)
						m_Graph.SetProperty(DGControlProperty.GraphDataStudent, student);
					if (m_bProgramEnded)
					{
						m_Player.EventCall(TEventCall.EventCall_Stop, ref error);
						m_bSaved = false;
						m_Player.EventCall(TEventCall.EventCall_SaveRecording, ref error);
						m_Step = Step.Saving;
					}
					break;
				case Step.Saving:
					if (m_bSaved)
					{
						string lesson = null;
						m_Player.GetPropertyString(TProperty.PropertyString_Filepath, ref lesson);
						Console.WriteLine("Recording saved: " + Path.Combine(Path.GetDirectoryName(lesson), Path.GetFileNameWithoutExtension(lesson) + "_student.wav"));
						m_Step = Step.Done;
					}
					break;
			}
		}
	}
}

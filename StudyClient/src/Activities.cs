using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ChatControl;
using IXVIRO;
using IXVIRO.Objects;
using RoundTableLogic;
using VocabActivity;
using VocabActivity.Common;

namespace StudyClient
{
	/// <summary>
	/// The classroom activities the client's start runs: each starts once this user is in the
	/// classroom, on the user's side of the activity.
	/// </summary>
	static class Activities
	{
		/// <summary>The activities' objects, kept for the client's lifetime.</summary>
		private static List<object> s_Running = new List<object>();

		/// <summary>Runs a_Start on the UI thread once this user is in the classroom.</summary>
		private static void WhenJoined(StateManager a_IXVIRO, string a_strClassRoom, Action<IClassRoom, IUser> a_Start)
		{
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				IUser me = null;
				a_IXVIRO.Interface.WhoAmI(ref me);
				IClassRoom room = a_IXVIRO.Interface.GetClassRoomInterface(a_strClassRoom);
				if (me == null || room == null || room.UserListInterface.GetUserInterface(me) == null)
					return;
				timer.Stop();
				a_Start(room, room.UserListInterface.GetUserInterface(me));
			};
			timer.Start();
		}

		#region Poll

		/// <summary>
		/// Poll (050): the student's client waits for the tutor's question; the tutor's client
		/// opens the tutor's view by targeting the classroom.
		/// </summary>
		public static void Poll(StateManager a_IXVIRO, bool a_bTutor, string a_strClassRoom)
		{
			PollQuery.Client client = new PollQuery.Client(a_IXVIRO, a_bTutor, new Point(40, 40));
			s_Running.Add(client);
			if (!a_bTutor)
				return;
			WhenJoined(a_IXVIRO, a_strClassRoom, delegate(IClassRoom room, IUser me)
			{
				PropertyBag target = new PropertyBag();
				target.SetProperty(PollQuery.Constants.PN_POLLQUERY_TARGET, room);
				a_IXVIRO.CommonOperations.SetState(room, me, target);
			});
		}

		#endregion

		#region Round table

		/// <summary>
		/// Round table (053 with 007's chat): the tutor's client creates the classroom's
		/// conference with the users in the classroom and takes the chair; each client shows the
		/// conference in the chat control.
		/// </summary>
		public static void RoundTable(StateManager a_IXVIRO, bool a_bTutor, string a_strClassRoom)
		{
			WhenJoined(a_IXVIRO, a_strClassRoom, delegate(IClassRoom room, IUser me)
			{
				RoundTableForm form = new RoundTableForm(a_IXVIRO, a_bTutor, room, me);
				form.Show();
			});
		}

		/// <summary>A form holding the chat control, joined to the round table's conference.</summary>
		class RoundTableForm : Form
		{
			private RoundTableLogic.RoundTable m_RoundTable;
			private Conference m_Conference;
			private Chat m_Chat = new Chat();
			private IUser m_Me;

			public RoundTableForm(StateManager a_IXVIRO, bool a_bTutor, IClassRoom a_Room, IUser a_Me)
			{
				m_Me = a_Me;
				Text = "Round table - " + a_Room.UserListInterface.GetUserInterface(a_Me).StateListInterface.GetProperty("name");
				ClientSize = m_Chat.Size;
				FormBorderStyle = FormBorderStyle.FixedSingle;
				Controls.Add(m_Chat);
				m_Chat.SetText(ControlType.LabelChairman, "Chairman:");
				m_Chat.SetText(ControlType.LabelParticipants, "Participants:");
				m_Chat.SetText(ControlType.LabelOutput, "Chat:");
				m_Chat.SetText(ControlType.LabelInput, "Message:");
				m_Chat.SetControlImage(ControlType.ButtonSend, Placeholder(60, 20, ""), Placeholder(60, 20, ""), Placeholder(60, 20, ""), Placeholder(60, 20, ""));
				m_Chat.SetText(ControlType.ButtonSend, "Send");
				Image ask = Placeholder(24, 24, "?");
				m_Chat.SetControlImage(ControlType.ButtonRequestMic, ask, ask, ask, Placeholder(24, 24, ""));
				m_Chat.SetTooltip(ControlType.ButtonRequestMic, "Ask for the floor");
				m_Chat.SetCommand(ChatCommandType.SetMicIcon, Dot(Color.LimeGreen));
				m_Chat.SetCommand(ChatCommandType.SetMuteMicIcon, Dot(Color.Gray));
				m_Chat.SetCommand(ChatCommandType.SetRequestMicIcon, Dot(Color.Orange));
				m_Chat.SetCommand(ChatCommandType.SetLED_ON_Icon, Dot(Color.Red));
				m_Chat.SetCommand(ChatCommandType.SetLED_OFF_Icon, Dot(Color.DarkGray));
				m_Chat.SetCommand(ChatCommandType.SetMyUser, a_Me);
				m_Chat.SetCommand(ChatCommandType.ChatMode, ChatMode.RoundTable);
				m_Chat.EventChat += new MyChatEventHandler(Chat_EventChat);

				m_RoundTable = new RoundTableLogic.RoundTable(a_IXVIRO, a_bTutor);
				m_RoundTable.Conferences.OnConferenceChanged += new ConferenceChanged(Conferences_OnConferenceChanged);
				if (a_bTutor)
				{
					a_IXVIRO.Interface.Events.eventClassRoomSessionChanged += new IXVIRO.Events.IXVIROClassRoomSessionChanged(Tutor_SessionChanged);
					Conference conference = new Conference(a_Room, RoundTableLogic.Constants.ConferencePrefix + a_Room.Name);
					for (int i = 0; i < a_Room.UserListInterface.Count; i++)
						conference.Participants.Add(new Participant(a_Room.UserListInterface.GetUserInterface(i)));
					m_RoundTable.Conferences.Add(conference);
				}
			}

			/// <summary>The tutor's conference has its session: the tutor takes the chair and opens the chat.</summary>
			private void Tutor_SessionChanged(IClassRoom a_pClassRoom, ISession a_pSession, IXVIRO.Enums.StateOperation a_Operation)
			{
				Conference conference = m_Conference;
				if (conference == null || a_Operation != IXVIRO.Enums.StateOperation.Add || a_pSession.SessionId != conference.Name)
					return;
				conference.Participants.Get(m_Me).Role = Roles.Chairman;
				conference.ChatEnabled = true;
			}

			private void Conferences_OnConferenceChanged(object sender, ConferenceChangedEventArgs e)
			{
				if (!e.Added || m_Conference != null)
					return;
				m_Conference = e.Conference;
				m_Conference.OnParticipantChanged += delegate(object s, ParticipantChangedEventArgs p)
				{
					OnUI(delegate
					{
						if (p.Added)
							m_Chat.AddChatParticipant(p.Participant, m_Me);
						else
							m_Chat.RemoveChatParticipant(p.Participant, m_Me);
						m_Chat.UpdateParticipantAudioMode();
					});
				};
				m_Conference.OnParticipantRoleChanged += delegate(object s, ParticipantRoleChangedEventArgs p) { OnUI(delegate { m_Chat.UpdateParticipantRole(p.Participant); }); };
				m_Conference.OnParticipantAudioModeChanged += delegate { OnUI(delegate { m_Chat.UpdateParticipantAudioMode(); }); };
				m_Conference.OnChatEnabledChanged += delegate(object s, ChatEnabledChangedEventArgs c) { OnUI(delegate { m_Chat.SetCommand(c.Enabled ? ChatCommandType.Enable : ChatCommandType.Disable); }); };
				m_Conference.OnChatMessageReceived += delegate(object s, ChatMessageEventArgs m)
				{
					string name = m.Participant == null ? "?" : (string)m.Participant.User.StateListInterface.GetProperty("name");
					OnUI(delegate { m_Chat.AddChatMessage(name + ": " + m.Message); });
				};
				OnUI(delegate
				{
					m_Chat.SetCommand(ChatCommandType.SetConference, m_Conference);
					m_Chat.SetCommand(m_Conference.ChatEnabled ? ChatCommandType.Enable : ChatCommandType.Disable);
				});
			}

			private void Chat_EventChat(object sender, ChatControl.MyEventArgs e)
			{
				switch (e.Event)
				{
					case EventTypeChat.SendButtonClicked:
						string text = m_Chat.GetProperty(ChatProperty.Text).Trim();
						if (m_Conference != null && text.Length > 0)
							m_Conference.SendMessage(text);
						break;
					case EventTypeChat.AskForFloorRequested:
						m_RoundTable.AskForFloor();
						break;
					case EventTypeChat.AskForFloorRequestCancelled:
						m_RoundTable.CancelAskForFloor();
						break;
				}
			}

			/// <summary>The round table's events come from the state manager's thread.</summary>
			private void OnUI(MethodInvoker a_Action)
			{
				if (InvokeRequired)
					BeginInvoke(a_Action);
				else
					a_Action();
				if (IsHandleCreated)
					BeginInvoke((MethodInvoker)delegate { m_Chat.Invalidate(true); });
			}

			/// <summary>A plain button face (no images are in the tree).</summary>
			private static Image Placeholder(int a_iWidth, int a_iHeight, string a_strText)
			{
				Bitmap bitmap = new Bitmap(a_iWidth, a_iHeight);
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(Color.Gainsboro);
					g.DrawRectangle(Pens.DimGray, 0, 0, a_iWidth - 1, a_iHeight - 1);
					g.DrawString(a_strText, SystemFonts.DefaultFont, Brushes.Black, 6, 4);
				}
				return bitmap;
			}

			/// <summary>A plain microphone/LED icon: a dot of one colour.</summary>
			private static Icon Dot(Color a_Color)
			{
				Bitmap bitmap = new Bitmap(16, 16);
				using (Graphics g = Graphics.FromImage(bitmap))
				using (Brush brush = new SolidBrush(a_Color))
					g.FillEllipse(brush, 3, 3, 10, 10);
				return Icon.FromHandle(bitmap.GetHicon());
			}
		}

		#endregion

		#region Vocabulary test

		/// <summary>
		/// Vocabulary test (064): the student's client waits for the tutor's test; the tutor's
		/// client opens a form to write or open a word list and start the test in the classroom.
		/// </summary>
		public static void Vocab(StateManager a_IXVIRO, bool a_bTutor, string a_strClassRoom)
		{
			if (!a_bTutor)
			{
				s_Running.Add(new VocabStudentSide(a_IXVIRO.Interface));
				return;
			}
			VocabTeacherSide teacher = new VocabTeacherSide(a_IXVIRO.Interface);
			s_Running.Add(teacher);
			WhenJoined(a_IXVIRO, a_strClassRoom, delegate(IClassRoom room, IUser me)
			{
				Form form = new Form();
				form.Text = "Vocabulary test";
				form.ClientSize = new Size(400, 330);
				TextBox words = new TextBox();
				words.Multiline = true;
				words.ScrollBars = ScrollBars.Vertical;
				words.AcceptsReturn = true;
				words.SetBounds(10, 10, 380, 275);
				Button open = new Button();
				open.Text = "Open...";
				open.SetBounds(10, 295, 90, 25);
				open.Click += delegate
				{
					OpenFileDialog dialog = new OpenFileDialog();
					dialog.InitialDirectory = Storing.GetStoreFolder();
					if (dialog.ShowDialog(form) == DialogResult.OK)
						words.Text = File.ReadAllText(dialog.FileName);
				};
				Button start = new Button();
				start.Text = "Start test";
				start.SetBounds(300, 295, 90, 25);
				start.Click += delegate
				{
					TestInfo info = Storing.LoadFromString(words.Text);
					teacher.Start(room, room, info);
					teacher.ShowResultsForm(info);
				};
				form.Controls.AddRange(new Control[] { words, open, start });
				form.Show();
			});
		}

		#endregion
	}
}

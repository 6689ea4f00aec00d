/*
 * Chat is a user control that holds a chat transcript, an input box, a room combo box and
 * participant lists, and reports chat actions to its host by raising EventChat with an
 * EventTypeChat code. The host then reads data back through GetProperty or SelectedRoom. It
 * configures the control through SetText, SetTooltip, SetControlImage and the two SetCommand
 * overloads. In round-table mode the chairman and participant lists are owner-drawn with
 * microphone icons, and clicks on them either raise floor requests or change speakers on the
 * conference. SetMyUser has to come before SetConference, because the stored user is what
 * AddChatParticipant uses to find the local participant.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ChatControl
{
	public class Chat : System.Windows.Forms.UserControl
	{
		private ChatOutput outputRichTextBox;
		private TextBox inputTextBox;
		private Label inputLabel;
		private Label outputLabel;
		private Label roomsLabel;
		private Label participantsLabel;
		private ComboBox roomsComboBox;
		private ListBox participantsListBox;
		private ListBox chairmanListBox;
		private Label chairmanLabel;
		private Label labelOnAir;
		private ToolTip toolTip1;
		/// <summary>
		/// Backing delegate for the EventChat event; OnMyEvent invokes it only when at least one
		/// handler is attached.
		/// </summary>
		private MyChatEventHandler EventChatHandler;
		/// <summary>
		/// Text of the last link clicked in the output box, stored before LinkClicked is raised so
		/// handlers can read it through GetProperty(ChatProperty.LinkClicked).
		/// </summary>
		private string SelectedLink;
		/// <summary>
		/// Added to the participants list in place of any null name passed to
		/// AddChatParticipantList; SetText can replace it.
		/// </summary>
		private string defaultUserName = "?";
		private string textMuteMicText = "Mute Microphone?";
		private string textUnMuteMicText = "Unmute Microphone?";
		private string textMuteMicTitle = "Round-table activity - Study Student";
		/// <summary>
		/// The "#1" marker in this text and in textParticipantRemoveMicText is replaced with the
		/// participant's display name before the message box is shown.
		/// </summary>
		private string textParticipantGiveMicText = "Give student #1 right to speak";
		private string textParticipantGiveMicTitle = "Round-table activity - Study Student";
		private string textParticipantRemoveMicText = "Remove right to speak from student #1";
		private string tooltipMeText = "Me";
		/// <summary>
		/// These icons stay null until SetCommand supplies them; the owner-draw handlers and
		/// Chat_Paint draw them in round-table mode.
		/// </summary>
		private Icon p_MicIcon;
		private Icon p_MuteMicIcon;
		private Icon p_RequestMicIcon;
		private Icon p_LED_OFF_Icon;
		private Icon p_LED_ON_Icon;
		/// <summary>
		/// True while the local participant is speaking; UpdateParticipantAudioMode sets it and
		/// Chat_Paint reads it to draw the on-air LED.
		/// </summary>
		private bool IsOnAir = false;
		/// <summary>
		/// Set through SetCommand(SetConference); participantsListBox_MouseClick calls
		/// SetActiveSpeaker on it.
		/// </summary>
		private RoundTableLogic.Conference curConference;
		/// <summary>
		/// Both owner-draw handlers and Chat_Paint return without drawing unless this is
		/// RoundTable.
		/// </summary>
		private ChatMode curChatMode = ChatMode.NormalChat;
		/// <summary>
		/// The participant whose User equals myUser, found in AddChatParticipant; the round-table
		/// click handlers return early while it is null.
		/// </summary>
		private RoundTableLogic.Participant myParticipant;
		/// <summary>
		/// Set by SetCommand(SetMyUser) and passed to AddChatParticipant for every participant when
		/// a conference is set.
		/// </summary>
		private IXVIRO.Objects.IUser myUser;
		/// <summary>
		/// Every place in this class that shows or hides RequestMicButton sets Visible and
		/// Invisible together, to opposite values.
		/// </summary>
		private ButtonControl.Button sendButton;
		private ButtonControl.Button RequestMicButton;
		/// <summary>
		/// Returns the selected room name
		/// </summary>
		public object SelectedRoom
		{
			get
			{
				// Returns the item object itself, or null when no room is selected.
				return roomsComboBox.SelectedItem;
			}
		}
		////////////////////////
		//chat control events //
		////////////////////////
		public event MyChatEventHandler EventChat
		{
			add {this.EventChatHandler += value;}
			remove {this.EventChatHandler -= value;}
		}
		private System.ComponentModel.IContainer components;
		public Chat()
		{
			InitializeComponent();
			//chat default message
			inputTextBox.Text = null;
			outputRichTextBox.Text = null;
			// The combo box stays disabled until AddRoom adds the first room.
			roomsComboBox.Enabled = false;
		}
		/// <summary>
		/// raises the EventChat event
		/// </summary>
		protected virtual void OnMyEvent(MyEventArgs e)
		{
			if (EventChatHandler != null)
				EventChatHandler(this, e);
		}
		#region Clean up any resources being used.
		/// <summary>
		/// 
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		///////////////////////////////////
		/// chat control private methods //
		///////////////////////////////////
		private void roomsComboBox_SelectedIndexChanged(object obj, EventArgs args)
		{
			OnMyEvent(new MyEventArgs(EventTypeChat.RoomSelected));
		}
		private void sendButton_EventButton(object obj, ButtonControl.MyEventArgs e)
		{
		//To not send empty messages if whitespaces are inputted in text box, but cleared with space+backspace keys
            if ( inputTextBox.Text.StartsWith("\r\n"))
                inputTextBox.Text = null;
			// After the clear above, only non-empty input raises SendButtonClicked; the host
			// fetches the text with GetProperty(ChatProperty.Text), which also empties the box.
			if (inputTextBox.Text != null && inputTextBox.Text.Length > 0)
			{
				OnMyEvent(new MyEventArgs(EventTypeChat.SendButtonClicked));
			}
		}
		private void inputTextBox_KeyDown(object obj, KeyEventArgs key)
		{
		//To not send empty messages if whitespaces are inputted in text box, but cleared with space+backspace keys
		    if ( inputTextBox.Text.StartsWith("\r\n"))
               inputTextBox.Text = null;
			// KeyDown runs before the multiline box inserts the line break for Return. If an
			// earlier Return left "\r\n" in the box, the text is cleared to empty, the length test
			// fails and nothing is sent. Return sends only while sendButton is Enabled; otherwise
			// the typed text is thrown away.
			if (inputTextBox.Text != null && inputTextBox.Text.Length > 0 && key.KeyCode == Keys.Return) 
			{
				if (sendButton.Status == ButtonControl.ButtonStateType.Enabled)
				{
					OnMyEvent(new MyEventArgs(EventTypeChat.SendButtonClicked));
				}
				else
				{
					inputTextBox.Text = null;
				}
			}
		}
		private void outputRichTextBox_LinkClicked(object obj, LinkClickedEventArgs args)
		{
			// Stored before the event is raised so handlers see the new link and not the previous
			// one.
			SelectedLink = args.LinkText;
			OnMyEvent(new MyEventArgs(EventTypeChat.LinkClicked));
		}
		//This method draws the participants list in round table conference mode
		private void DrawListBox(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
  		  // e.Index is -1 when there is no item to draw; in normal chat mode this handler draws
  		  // nothing at all.
  		  if ( curChatMode != ChatMode.RoundTable || e.Index < 0 )
  			return;
        Rectangle tempRect = new Rectangle( e.Bounds.X, 
                e.Bounds.Y,
                e.Bounds.Width,
                e.Bounds.Height); 
        StringFormat format = new StringFormat();
        format.Alignment = StringAlignment.Center;
        ListBox tempListbox = (ListBox)sender;
        // Items are cast to Participant, so in round-table mode this list must hold Participant
        // objects and not the strings that AddChatParticipantList adds.
        RoundTableLogic.Participant user = (RoundTableLogic.Participant)(tempListbox.Items[e.Index]);
        
        string UserName = GetName( user );
        // The row is cleared to white first and the name is centered over it; the icon drawn
        // afterwards sits at the row's top-left corner.
        e.Graphics.FillRectangle(Brushes.White, tempRect);
        FontStyle fontStyle = FontStyle.Regular;
        if ( user.Role == RoundTableLogic.Roles.Chairman )
       		fontStyle = FontStyle.Bold;
        Font font = new Font( "Ariel", 8F , fontStyle);
        
        e.Graphics.DrawString( 
                UserName,
                font,
                Brushes.Black,
                tempRect,
                format
                );
        font.Dispose();
        format.Dispose();
        //Drawing the microphone icons
		switch( user.AudioMode )
		{
			// Silent participants get no icon in this list; only the chairman list draws the mute
			// icon.
			case RoundTableLogic.AudioModes.AskingForFloor:
                    e.Graphics.DrawIcon ( p_RequestMicIcon , e.Bounds.X , e.Bounds.Y );
                break;
            case RoundTableLogic.AudioModes.Speaking:
                    e.Graphics.DrawIcon ( p_MicIcon , e.Bounds.X , e.Bounds.Y );
                break;
		}
	}

		//Drawing the chairman list in round table conference mode
	private void DrawRTListBox(object sender, System.Windows.Forms.DrawItemEventArgs e)
	{
		if ( curChatMode != ChatMode.RoundTable || e.Index < 0 )
			return;
		Rectangle tempRect = new Rectangle( e.Bounds.X, e.Bounds.Y,
		e.Bounds.Width,e.Bounds.Height); 
		StringFormat format = new StringFormat();
		format.Alignment = StringAlignment.Center;
		ListBox tempListbox = (ListBox)sender;
		RoundTableLogic.Participant user = (RoundTableLogic.Participant)(tempListbox.Items[e.Index]);
		string UserName = null;
                // The local participant is labelled with tooltipMeText instead of its own name.
                if ( myParticipant != null && myParticipant.Equals( user ) )
                {
			UserName = tooltipMeText;
		}
		else
		UserName = GetName( user );
		e.Graphics.FillRectangle(Brushes.White, tempRect);
		FontStyle fontStyle = FontStyle.Regular;
		if ( user.Role == RoundTableLogic.Roles.Chairman ) //make chairman name bold
			fontStyle = FontStyle.Bold;
		Font font = new Font( "Ariel", 8F , fontStyle);
		e.Graphics.DrawString( 
			UserName,
			font,
			Brushes.Black,
			tempRect,
			format
			);
		font.Dispose();
		format.Dispose();
		//Drawing the microphone icons
		switch( user.AudioMode )
		{
			case RoundTableLogic.AudioModes.AskingForFloor:
				e.Graphics.DrawIcon ( p_RequestMicIcon , e.Bounds.X , e.Bounds.Y );
				break;
			case RoundTableLogic.AudioModes.Speaking:
				e.Graphics.DrawIcon ( p_MicIcon , e.Bounds.X , e.Bounds.Y );
				break;
			// Silent maps to the mute icon here, so the chairman always has an icon when in one of
			// these three modes.
			case RoundTableLogic.AudioModes.Silent:
				e.Graphics.DrawIcon ( p_MuteMicIcon , e.Bounds.X , e.Bounds.Y );
				break;
		}
	}          
	
	//Returns the display name of the participant
	private string GetName ( RoundTableLogic.Participant user )
	{
			// The name is the "name" property of the user's state list; the cast throws
			// InvalidCastException if the user object does not implement IStateListOwner.
			string UserName = (string)(((IXVIRO.Objects.IStateListOwner)user.User).StateListInterface.GetProperty( "name" ));
			return UserName;
	}
	

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.roomsComboBox = new System.Windows.Forms.ComboBox();
			this.roomsLabel = new System.Windows.Forms.Label();
			this.participantsLabel = new System.Windows.Forms.Label();
			this.participantsListBox = new System.Windows.Forms.ListBox();
			this.inputTextBox = new System.Windows.Forms.TextBox();
			this.inputLabel = new System.Windows.Forms.Label();
			this.outputLabel = new System.Windows.Forms.Label();
			this.sendButton = new ButtonControl.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.RequestMicButton = new ButtonControl.Button();
			this.outputRichTextBox = new ChatControl.Chat.ChatOutput();
			this.labelOnAir = new System.Windows.Forms.Label();
			this.chairmanListBox = new System.Windows.Forms.ListBox();
			this.chairmanLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// roomsComboBox
			// 
			this.roomsComboBox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(242)), ((System.Byte)(242)), ((System.Byte)(242)));
			this.roomsComboBox.Location = new System.Drawing.Point(10, 24);
			this.roomsComboBox.Name = "roomsComboBox";
			this.roomsComboBox.Size = new System.Drawing.Size(110, 21);
			this.roomsComboBox.TabIndex = 1;
			this.roomsComboBox.Visible = false;
			this.roomsComboBox.SelectedIndexChanged += new System.EventHandler(this.roomsComboBox_SelectedIndexChanged);
			// 
			// roomsLabel
			// 
			this.roomsLabel.BackColor = System.Drawing.Color.Transparent;
			this.roomsLabel.Location = new System.Drawing.Point(10, 8);
			this.roomsLabel.Name = "roomsLabel";
			this.roomsLabel.Size = new System.Drawing.Size(100, 16);
			this.roomsLabel.TabIndex = 2;
			this.roomsLabel.Visible = false;
			// 
			// participantsLabel
			// 
			this.participantsLabel.BackColor = System.Drawing.Color.Transparent;
			this.participantsLabel.Location = new System.Drawing.Point(10, 74);
			this.participantsLabel.Name = "participantsLabel";
			this.participantsLabel.Size = new System.Drawing.Size(110, 16);
			this.participantsLabel.TabIndex = 3;
			// 
			// participantsListBox
			// 
			this.participantsListBox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(242)), ((System.Byte)(242)), ((System.Byte)(242)));
			this.participantsListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.participantsListBox.HorizontalScrollbar = true;
			this.participantsListBox.ItemHeight = 16;
			this.participantsListBox.Location = new System.Drawing.Point(10, 90);
			this.participantsListBox.Name = "participantsListBox";
			this.participantsListBox.Size = new System.Drawing.Size(110, 20);
			this.participantsListBox.Sorted = true;
			this.participantsListBox.TabIndex = 4;
			this.participantsListBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.participantsListBox_MouseClick);
			this.participantsListBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.participantsListBox_MouseDown);
			// 
			// inputTextBox
			// 
			this.inputTextBox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(242)), ((System.Byte)(242)), ((System.Byte)(242)));
			this.inputTextBox.Location = new System.Drawing.Point(10, 192);
			this.inputTextBox.Multiline = true;
			this.inputTextBox.Name = "inputTextBox";
			this.inputTextBox.Size = new System.Drawing.Size(256, 20);
			this.inputTextBox.TabIndex = 6;
			this.inputTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.inputTextBox_KeyDown);
			// 
			// inputLabel
			// 
			this.inputLabel.BackColor = System.Drawing.Color.Transparent;
			this.inputLabel.Location = new System.Drawing.Point(10, 176);
			this.inputLabel.Name = "inputLabel";
			this.inputLabel.Size = new System.Drawing.Size(202, 13);
			this.inputLabel.TabIndex = 7;
			// 
			// outputLabel
			// 
			this.outputLabel.BackColor = System.Drawing.Color.Transparent;
			this.outputLabel.Location = new System.Drawing.Point(128, 8);
			this.outputLabel.Name = "outputLabel";
			this.outputLabel.Size = new System.Drawing.Size(74, 16);
			this.outputLabel.TabIndex = 8;
			// 
			// sendButton
			// 
			this.sendButton.ButtonImage = null;
			this.sendButton.ButtonText = "";
			this.sendButton.Invisible = false;
			this.sendButton.Location = new System.Drawing.Point(285, 198);
			this.sendButton.Name = "sendButton";
			this.sendButton.Size = new System.Drawing.Size(10, 10);
			this.sendButton.Status = ButtonControl.ButtonStateType.Enabled;
			this.sendButton.TabIndex = 9;
			this.sendButton.Tooltip = "";
			this.sendButton.Visible = true;
			this.sendButton.EventButton += new ButtonControl.MyEventHandler(this.sendButton_EventButton);
			// 
			// RequestMicButton
			// 
			this.RequestMicButton.ButtonImage = null;
			this.RequestMicButton.ButtonText = "";
			this.RequestMicButton.Invisible = true;
			this.RequestMicButton.Location = new System.Drawing.Point(330, 173);
			this.RequestMicButton.Name = "RequestMicButton";
			this.RequestMicButton.Size = new System.Drawing.Size(10, 10);
			this.RequestMicButton.Status = ButtonControl.ButtonStateType.Enabled;
			this.RequestMicButton.TabIndex = 11;
			this.RequestMicButton.Tooltip = "";
			this.RequestMicButton.Visible = false;
			this.RequestMicButton.EventButton += new ButtonControl.MyEventHandler(this.RequestMic_EventButton);
			// 
			// outputRichTextBox
			// 
			this.outputRichTextBox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(242)), ((System.Byte)(242)), ((System.Byte)(242)));
			this.outputRichTextBox.Location = new System.Drawing.Point(128, 24);
			this.outputRichTextBox.Name = "outputRichTextBox";
			this.outputRichTextBox.ReadOnly = true;
			this.outputRichTextBox.Size = new System.Drawing.Size(221, 147);
			this.outputRichTextBox.TabIndex = 10;
			this.outputRichTextBox.Text = "";
			this.outputRichTextBox.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.outputRichTextBox_LinkClicked);
			// 
			// labelOnAir
			// 
			this.labelOnAir.BackColor = System.Drawing.Color.Transparent;
			this.labelOnAir.Location = new System.Drawing.Point(259, 5);
			this.labelOnAir.Name = "labelOnAir";
			this.labelOnAir.Size = new System.Drawing.Size(46, 16);
			this.labelOnAir.TabIndex = 12;
			this.labelOnAir.Text = "On Air";
			this.labelOnAir.Visible = false;
			// 
			// chairmanListBox
			// 
			this.chairmanListBox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(242)), ((System.Byte)(242)), ((System.Byte)(242)));
			this.chairmanListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.chairmanListBox.HorizontalScrollbar = true;
			this.chairmanListBox.ItemHeight = 16;
			this.chairmanListBox.Location = new System.Drawing.Point(10, 27);
			this.chairmanListBox.Name = "chairmanListBox";
			this.chairmanListBox.Size = new System.Drawing.Size(110, 20);
			this.chairmanListBox.Sorted = true;
			this.chairmanListBox.TabIndex = 14;
			this.chairmanListBox.Visible = false;
			this.chairmanListBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.chairmanListBox_MouseClick);
			this.chairmanListBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.chairmanListBox_MouseDown);
			// 
			// chairmanLabel
			// 
			this.chairmanLabel.BackColor = System.Drawing.Color.Transparent;
			this.chairmanLabel.Location = new System.Drawing.Point(10, 11);
			this.chairmanLabel.Name = "chairmanLabel";
			this.chairmanLabel.Size = new System.Drawing.Size(110, 16);
			this.chairmanLabel.TabIndex = 13;
			this.chairmanLabel.Text = "Chairman:";
			this.chairmanLabel.Visible = false;
			// 
			// Chat
			// 
			this.Controls.Add(this.chairmanListBox);
			this.Controls.Add(this.chairmanLabel);
			this.Controls.Add(this.labelOnAir);
			this.Controls.Add(this.RequestMicButton);
			this.Controls.Add(this.outputRichTextBox);
			this.Controls.Add(this.sendButton);
			this.Controls.Add(this.outputLabel);
			this.Controls.Add(this.inputLabel);
			this.Controls.Add(this.inputTextBox);
			this.Controls.Add(this.participantsListBox);
			this.Controls.Add(this.participantsLabel);
			this.Controls.Add(this.roomsLabel);
			this.Controls.Add(this.roomsComboBox);
			this.Name = "Chat";
			this.Size = new System.Drawing.Size(359, 220);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Chat_Paint);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		//////////////////////////////
		// chat control public methods
		//////////////////////////////
		public void Show(Point point)
		{
			// Moves the control to the given point and then makes it visible.
			Location = point;
			Show();
		}
		public void SetBackgroundImage(Image image)
		{
			// A null image leaves the background unchanged; any other image also resizes the
			// control to that image's width and height.
			if ( image == null )
			return;
			BackgroundImage = image;
			this.Size = new Size(image.Width, image.Height);
		}
		public void SetText(ControlType control, string text)
		{
			// Null or empty text keeps the current value, so a label can't be blanked through this
			// method.
			if (text == null || text == "")
				return;
			switch (control)
			{
				//rooms label
				case ControlType.LabelRooms:
					roomsLabel.Text = text;
					break;
					//participants list label
				case ControlType.LabelParticipants:
					participantsLabel.Text = text;
					break;
					//chairman list label
				case ControlType.LabelChairman:
					chairmanLabel.Text = text;
					break;
				//chat input label
				case ControlType.LabelInput:
					inputLabel.Text = text;
					break;
				//chat output label
				case ControlType.LabelOutput:
					outputLabel.Text = text;
					break;
					//send button
				case ControlType.ButtonSend:
					sendButton.ButtonText = text;
					break;
				// This case and the Text* cases below change stored strings, not controls; the new
				// text is used the next time a name or message box needs it.
				case ControlType.DefaultUserName:
					defaultUserName = text;
					break;
					//texts to popup for different events
				case ControlType.TextMuteMicText:
					textMuteMicText = text;
					break;
				case ControlType.TextUnMuteMicText:
					textUnMuteMicText = text;
					break;
				case ControlType.TextMuteMicTitle:
					textMuteMicTitle = text;
					break;
				case ControlType.TextParticipantGiveMicText:
					textParticipantGiveMicText = text;
					break;
				case ControlType.TextParticipantRemoveMicText:
					textParticipantRemoveMicText = text;
					break;
				case ControlType.TextParticipantGiveMicTitle:
					textParticipantGiveMicTitle = text;
					break;
				case ControlType.TextMe:
					tooltipMeText = text;
					break;
				default: //all other not handled controls
					break;
			}
		}
		public void SetControlImage(ControlType control, Image i1, Image i2, Image i3, Image i4)
		{
			// The four images go to the button as one array in the order given.
			Image[] images = new Image[4];
			images[0] = i1;
			images[1] = i2;
			images[2] = i3;
			images[3] = i4;
			switch (control)
			{
				//send button
				case ControlType.ButtonSend:
					sendButton.SetImages(images);
					// Setting images also disables the button. Return in the input box sends only
					// after SetCommand(ChatCommandType.Enable) turns it back on.
					sendButton.Status = ButtonControl.ButtonStateType.Disabled;
					sendButton.SetProperty(ButtonControl.ButtonProperty.UseSpecific, true);
					break;
					//request mic button
				case ControlType.ButtonRequestMic:
					RequestMicButton.SetImages(images);
					// The request button is enabled again by UpdateParticipantAudioMode or when
					// round-table mode is selected.
					RequestMicButton.Status = ButtonControl.ButtonStateType.Disabled;
					RequestMicButton.SetProperty(ButtonControl.ButtonProperty.UseSpecific, true);
					break;
			}
		}
		public void SetTooltip(ControlType control, string text)
		{
			switch (control)
			{
				//rooms combobox
				case ControlType.ComboBoxRooms:
					toolTip1.SetToolTip(roomsComboBox, text);
					break;
					//participants list
				case ControlType.ListBoxParticipants:
					toolTip1.SetToolTip(participantsListBox, text);
					break;
					//chat input
				case ControlType.TextBoxInput:
					toolTip1.SetToolTip(inputTextBox, text);
					break;
					//chat output
				case ControlType.ListBoxOutput:
					toolTip1.SetToolTip(outputRichTextBox, text);
					break;
					//send button
				case ControlType.ButtonSend:
					sendButton.Tooltip = text;
					break;
					//requeset mic button
				case ControlType.ButtonRequestMic:
					RequestMicButton.Tooltip = text;
					break;
				// DefaultUserName has no tooltip and is ignored here.
				case ControlType.DefaultUserName:
					break;
				default: //all other not handled controls
					break;
			}
		}
		public void ClearChatMessage()
		{
			inputTextBox.Text = null;
		}
		public void AddRoom(string roomName)
		{
			// A null name is ignored.
			if (roomName == null || roomsComboBox == null)
				return;
			roomsComboBox.BeginUpdate();
			// Duplicate names are skipped. BeginUpdate and EndUpdate hold off repainting while the
			// list changes, and the first room added enables the combo box.
			if (!roomsComboBox.Items.Contains(roomName))
				roomsComboBox.Items.Add(roomName);
			roomsComboBox.EndUpdate();
			roomsComboBox.Enabled = true;
		}
		public void AddChatMessage(string message)
		{
			// Each message gets a trailing newline and asks the output box to scroll to the end;
			// ChatOutput.Append may clear the whole history first.
			outputRichTextBox.Append(message + "\n", true);
		}
		public void ClearChatWindow()
		{
			outputRichTextBox.Clear();
		}
		public void ClearChatParticipants()
		{
			participantsListBox.Items.Clear();
		}
		public void AddChatParticipantList(string[] userNameList)
		{
			if (userNameList == null)
				return;
			// Null entries become defaultUserName, so the list keeps one row per array entry.
			foreach (string userName in userNameList)
			{
				if (userName != null)
					participantsListBox.Items.Add(userName);
				else
					participantsListBox.Items.Add(defaultUserName);
			}
		}
		public bool UpdateParticipantRole( RoundTableLogic.Participant participant )
		{
			// Moves the participant between the two lists to match its current Role; a new
			// chairman replaces whatever the chairman list held. Removing an item that is not in a
			// list has no effect.
			switch ( participant.Role )
			{
			 // add chairman if needed
			 case RoundTableLogic.Roles.Chairman:
					participantsListBox.Items.Remove( participant );

				chairmanListBox.Items.Clear();
					chairmanListBox.Items.Add( participant );
				break;
							 // add student if needed
			 case RoundTableLogic.Roles.Participant:
				chairmanListBox.Items.Remove( participant );
					participantsListBox.Items.Add( participant );
				break;
			}
			// Returns false when the local participant isn't known yet; in that case the request
			// button is left as it was and no repaint is asked for.
			if ( myParticipant == null )
			{
				return false;
			}
			// The request button is shown only when the local participant is a student; a chairman
			// never sees it.
			if ( myParticipant.Role == RoundTableLogic.Roles.Chairman )
			{
				RequestMicButton.Visible = false;
				RequestMicButton.Invisible = true;
			}
			else if ( myParticipant.Role == RoundTableLogic.Roles.Participant )
			{
				RequestMicButton.Visible = true;
				RequestMicButton.Invisible = false;
			}
			Invalidate(true);
			return true;
		}
		public void UpdateParticipantAudioMode()
		{
            if ( myParticipant == null )	
		        return;
		    
			// Silent and AskingForFloor both count as off air and keep the request button enabled,
			// so a student can ask for the floor or cancel. Speaking disables the button and turns
			// the on-air label on.
			switch ( myParticipant.AudioMode )
			{
				case RoundTableLogic.AudioModes.Silent:
				case RoundTableLogic.AudioModes.AskingForFloor:
					IsOnAir = false;
					labelOnAir.Visible = false;
					RequestMicButton.Status = ButtonControl.ButtonStateType.Enabled;
					break;
				case RoundTableLogic.AudioModes.Speaking:
					IsOnAir = true;
					labelOnAir.Visible = true;
					RequestMicButton.Status = ButtonControl.ButtonStateType.Disabled;
					break;
			}
			// Invalidate(true) repaints the child lists as well, and triggers Chat_Paint for the
			// LED icon.
			Invalidate(true);
		}
		public void AddChatParticipant( RoundTableLogic.Participant participant, IXVIRO.Objects.IUser myUser )
		{
			if ( participant == null )
				return;
			// The local participant is matched before the duplicate check, so re-adding it still
			// updates myParticipant.
			if ( ((IXVIRO.Objects.IItem)participant.User).Equals( myUser ) )
				myParticipant = participant;
			//add found participant to the list (check if it already exsits)
			if ( participantsListBox.Items.Contains( participant ) ||
				chairmanListBox.Items.Contains( participant ) )
				return;
			// A chairman replaces the chairman list's contents. Participants with any other role
			// go into neither list.
			if ( participant.Role == RoundTableLogic.Roles.Chairman )
			{
				chairmanListBox.Items.Clear();
				chairmanListBox.Items.Add( participant );
			}
			else if ( participant.Role == RoundTableLogic.Roles.Participant )
			{
				participantsListBox.Items.Add( participant );
			}
			UpdateParticipantAudioMode();
		}
		public void RemoveChatParticipant( object participant, IXVIRO.Objects.IUser myUser )
		{
			if ( participant == null )
				return;
			// The participant is removed from both lists, because the caller need not know which
			// one holds it.
			participantsListBox.Items.Remove( participant );
			chairmanListBox.Items.Remove( participant );
		}
		public void SetCommand(ChatCommandType command, object obj)
		{
		if ( command == ChatCommandType.ChatMode )
		{
            // obj is cast according to the command, so an object of the wrong type throws
            // InvalidCastException.
            curChatMode = (ChatMode)obj;
            switch ( curChatMode )
            {
                case ChatMode.NormalChat :
                    chairmanLabel.Visible = false;
                    chairmanListBox.Visible = false;
                    participantsLabel.Location = new Point(10,8);
                    participantsListBox.Location = new Point(10,25);
                    // In normal mode the chairman list is hidden, and the participants list moves
                    // up and grows to a height of 132.
                    participantsListBox.Size = new System.Drawing.Size(participantsListBox.Size.Width, 132);
                    labelOnAir.Visible = false;
                    RequestMicButton.Visible = false;
                    RequestMicButton.Invisible = true;
                    participantsListBox.DrawMode = DrawMode.Normal;
                    // Unsubscribing a handler that is not attached leaves the event unchanged.
                    try{
                        chairmanListBox.DrawItem -= new System.Windows.Forms.DrawItemEventHandler(DrawRTListBox);
                    }catch( Exception ){}
                    try{
                        participantsListBox.DrawItem -= new System.Windows.Forms.DrawItemEventHandler(DrawListBox);
                    }catch( Exception ){}
                    break;
                case ChatMode.RoundTable :
                    chairmanLabel.Location = new Point(10,8);
                    chairmanListBox.Location = new Point(10,24);
                    participantsLabel.Location = new Point(10,44);
                    participantsListBox.Location = new Point(10,60);
                    // In round-table mode the participants list starts at y=60 and is 96 high, so
                    // it ends at y=156, above the input label at y=176.
                    participantsListBox.Size = new System.Drawing.Size(participantsListBox.Size.Width, 96);
                    chairmanLabel.Visible = true;
                    chairmanLabel.Show();
                    chairmanListBox.Visible = true;
                    chairmanListBox.Show();
                    chairmanListBox.DrawMode = DrawMode.OwnerDrawFixed;
                    // Each switch into RoundTable subscribes the draw handlers with +=.
                    chairmanListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(DrawRTListBox);
                    RequestMicButton.Status = ButtonControl.ButtonStateType.Enabled;
                    participantsListBox.DrawMode = DrawMode.OwnerDrawFixed;
                    participantsListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(DrawListBox);
                    break;
            }
			return;
		}
		if ( command == ChatCommandType.SetMicIcon )
		{
			p_MicIcon = (Icon)obj;
			return;
		}
		
		if ( command == ChatCommandType.SetMuteMicIcon )
		{
			p_MuteMicIcon = (Icon)obj;
			return;
		}
		if ( command == ChatCommandType.SetLED_OFF_Icon )
		{
			p_LED_OFF_Icon = (Icon)obj;
			return;
		}
		if ( command == ChatCommandType.SetLED_ON_Icon )
		{
			p_LED_ON_Icon = (Icon)obj;
			return;
		}
		if ( command == ChatCommandType.SetRequestMicIcon )
		{
			p_RequestMicIcon = (Icon)obj;
			return;
		}
		if ( command == ChatCommandType.SetConference )
		{
			curConference = (RoundTableLogic.Conference)obj;
			// A null conference keeps the lists as they are. Otherwise every participant is added
			// with the stored myUser, so SetMyUser must run first for myParticipant to be found.
			if ( curConference != null )
			{
				for ( int index = 0; index < curConference.Participants.Count; index++ )
				{
					AddChatParticipant( curConference.Participants[index], myUser );
				}
			}
			return;
		}
		if ( command == ChatCommandType.SetMyUser )
		{
			myUser = (IXVIRO.Objects.IUser)obj;
			return;
		}
    }
		public void SetCommand(ChatCommandType command)
		{
			// Commands that carry no argument; any command not listed here does nothing.
			switch (command)
			{
				//enable send button
				case ChatCommandType.Enable:
					sendButton.Status = ButtonControl.ButtonStateType.Enabled;
					break;
					//disable send button
				case ChatCommandType.Disable:
					sendButton.Status = ButtonControl.ButtonStateType.Disabled;
					break;
					//cursor to sendtext
				case ChatCommandType.FocusToInput:
					inputTextBox.Focus();
					break;
			}
		}
		public ButtonControl.ButtonStateType GetStatus(ControlType control)
		{
			// Only the send button's status is reported; any other control yields Disabled.
			switch (control)
			{
				case ControlType.ButtonSend:
					return sendButton.Status;
			}
			return ButtonControl.ButtonStateType.Disabled;
		}
		public string GetProperty(ChatProperty property)
		{
			string text;
			switch (property)
			{
				// Reading the text empties the box. For example, "hi" is returned once, and an
				// immediate second call returns an empty string.
				case ChatProperty.Text:
					text = inputTextBox.Text;
					inputTextBox.Text = null;
					return text;
				case ChatProperty.LinkClicked:
					return SelectedLink;


			}
			return null;
		}
		//draws the "on air" icon
		private void Chat_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// With labelOnAir at (259,5), the LED icon is drawn at (299,5), just right of the
			// label.
			if ( curChatMode != ChatMode.RoundTable )
				return;
			if ( IsOnAir )
				e.Graphics.DrawIcon ( p_LED_ON_Icon , labelOnAir.Location.X+40 , labelOnAir.Location.Y);
		}

		#region Private Events Methods

		//student requests or cancels the request for the right to speak
		private void RequestMic_EventButton(object sender, ButtonControl.MyEventArgs e)
		{
			// Only a student reaches the switch. Silent raises a floor request, AskingForFloor
			// cancels it, and Speaking raises nothing.
			if ( myParticipant == null || myParticipant.Role != RoundTableLogic.Roles.Participant )
				return;

					switch ( myParticipant.AudioMode )
					{
						case RoundTableLogic.AudioModes.Silent:
							OnMyEvent(new MyEventArgs(EventTypeChat.AskForFloorRequested));
							break;
						case RoundTableLogic.AudioModes.AskingForFloor:
							OnMyEvent(new MyEventArgs(EventTypeChat.AskForFloorRequestCancelled));
							break;
					}
				}
		
		//Events that enable highlighting of list box items
				private void participantsListBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Selection follows the point of the mouse-down. A point below the last item gives -1,
			// which clears the selection before MouseClick reads SelectedIndex.
			if( participantsListBox.SelectionMode != System.Windows.Forms.SelectionMode.None )
			  participantsListBox.SelectedIndex = participantsListBox.IndexFromPoint( e.Location );
			
		}
		private void chairmanListBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( chairmanListBox.SelectionMode != System.Windows.Forms.SelectionMode.None )
			  chairmanListBox.SelectedIndex = chairmanListBox.IndexFromPoint( e.Location );
		}
		
		
		
		//chairman grants or takes back the right to speak of the selected student
    private void participantsListBox_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		// Only the chairman acts here, and only on a selected row.
		if ( myParticipant == null )
			return;
		if ( myParticipant.Role != RoundTableLogic.Roles.Chairman || participantsListBox.SelectedIndex < 0)
		{
			return;
		}
		else
		{
			RoundTableLogic.Participant participant = (RoundTableLogic.Participant)participantsListBox.Items[participantsListBox.SelectedIndex];

			if ( participant == null )
				return;
			switch ( participant.AudioMode )
			{
				// A student who is asking for the floor is made active speaker without any
				// confirmation.
				case RoundTableLogic.AudioModes.AskingForFloor:
					curConference.SetActiveSpeaker( participant , true );
					break;
				case RoundTableLogic.AudioModes.Silent:
					DialogResult res = MessageBox.Show(this,
					textParticipantGiveMicText.Replace("#1",GetName( participant )) , textParticipantGiveMicTitle,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question );
		    		if (res == DialogResult.Yes)
		    		{
						curConference.SetActiveSpeaker( participant , true );
					}
    				break;
				// After confirmation the chairman's own participant is made the active speaker.
				// The title shown is textParticipantGiveMicTitle, as in the Silent case.
				case RoundTableLogic.AudioModes.Speaking:
					res = MessageBox.Show(this,
					textParticipantRemoveMicText.Replace("#1",GetName( participant )) , textParticipantGiveMicTitle,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question	);
				    if (res == DialogResult.Yes)
				    {
						curConference.SetActiveSpeaker( myParticipant , true );
					}
			      	break;
			}
		}
	}
			//chairman event handler, toggles the microphone status of the chairman
	private void chairmanListBox_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
	{
						// The chairman toggles their own AudioMode directly after a Yes;
						// AskingForFloor causes no change.
						if ( myParticipant == null || myParticipant.Role != RoundTableLogic.Roles.Chairman )
							return;
						switch( myParticipant.AudioMode )
						{
							case RoundTableLogic.AudioModes.Speaking:
								DialogResult res = MessageBox.Show(this,
								textMuteMicText, textMuteMicTitle,
								MessageBoxButtons.YesNo, MessageBoxIcon.Question);
								if (res == DialogResult.Yes)
								{
									myParticipant.AudioMode = RoundTableLogic.AudioModes.Silent;
								}
								break;
							case RoundTableLogic.AudioModes.Silent:
								res = MessageBox.Show(this,
								textUnMuteMicText, textMuteMicTitle,
								MessageBoxButtons.YesNo, MessageBoxIcon.Question );
								if (res == DialogResult.Yes)
								{
									myParticipant.AudioMode = RoundTableLogic.AudioModes.Speaking;
								}
								break;
						}		
	}
		#endregion

		//////////////////////////////
		// chat window class
		//////////////////////////////
		/// <summary>
		/// The output window of the chat client.
		/// </summary>
		private class ChatOutput : RichTextBox
		{
			private const int WM_VSCROLL = 0x115;
			private const int WM_LBUTTONDOWN = 0x201;
			private const int WM_SETFOCUS = 0x7;
			private const int WM_KILLFOCUS = 0x8;
			/// <summary>
			/// appends text to the output window
			/// </summary>
			public void Append(string text, bool scrollToEnd)
			{
				// The lock makes concurrent Append calls run one at a time.
				lock (syncObject)
				{
					try
					{
						// Text is added only when the window handle is not zero.
						if (IntPtr.Zero != Handle)
						{
							//first make an "educated guess" if clear() is needed
							if ((decimal)(Text.Length + text.Length) >= (decimal)MaxLength)
								Clear();
							//append text to the outputtextbox
							Text += text;
							//if the chat client doesn't tell us to stop auto scroll down . . .
							if (autoScrollDown)
							{
								// The caret is moved to the end, then the scroll message goes
								// straight to base.WndProc. This skips the override below, so the
								// control's own scroll never turns auto-scroll off.
								if (scrollToEnd && IntPtr.Zero != Handle)
								{
									//scroll down to the posistion
									SelectionStart = Text.Length;
									//then send scroll down command to ensure display
									Message m = Message.Create(Handle, WM_VSCROLL, wparamScrollDown, IntPtr.Zero);
									base.WndProc(ref m);
								}
							}
						}
					}
					catch
					{
						throw;
					}
				}
			}

			/// <summary>
			/// handling caret control api messages
			/// </summary>
			protected override void WndProc(ref Message m)
			{
				//stop auto scroll on down click anywhere in control or on any manual scroll
				if (m.Msg == WM_LBUTTONDOWN || (m.Msg == WM_VSCROLL && m.WParam != wparamScrollDown))
					autoScrollDown = false;
				//end of a scroll turns autoscroll on again
				if (m.Msg == WM_VSCROLL && m.WParam == wparamEndScroll)
					autoScrollDown = true;
				//no focus for the read only control
				if (m.Msg == WM_SETFOCUS && ReadOnly)
					m.Msg = WM_KILLFOCUS;
				// The end-scroll check runs after the stop check. A message carrying
				// wparamEndScroll first sets autoScrollDown to false (its WParam is not
				// wparamScrollDown) and then back to true, so auto-scroll resumes when a manual
				// scroll finishes. A left click turns auto-scroll off until the next end-scroll
				// message.
				base.WndProc(ref m);
			}
			/// <summary>
			/// Compared against a WM_VSCROLL message's WParam in WndProc.
			/// </summary>
			private readonly IntPtr wparamEndScroll = (IntPtr)8;
			/// <summary>
			/// The WParam that Append sends; WndProc does not count it as a manual scroll.
			/// </summary>
			private readonly IntPtr wparamScrollDown = (IntPtr)7;
			private bool autoScrollDown = true;      //default is to automagically scroll to end
			private object syncObject = new Object();//used for thread locking
		}
	}
}

/*
 * Shows subtitle RTF in a read-only RichTextBox that sits inside a panel. Callers configure it
 * through SetProperty with a key and a boxed value. Top and left margins move the text box at
 * once, while bottom and right margins take effect only at the next Size call, so margins should
 * be set before Size. A positive font size restyles the whole text as white on black at that pixel
 * size and is applied again on each Text call. A font size of zero or less reloads the stored RTF
 * unstyled. When content grows, ContentsResized raises the parent's height to fit.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace VisualPlayer.Control
{
	/// <summary>
	/// Each key expects a specific boxed type: Size, Point, Color, int for the margins, string for
	/// Text and float for Font. A value of another type, such as a boxed double for Font, throws
	/// InvalidCastException on unboxing.
	/// </summary>
	public enum SubtitlePropertyType
	{
		MarginTopTextBox,
		MarginBottomTextBox,
		MarginLeftTextBox,
		MarginRightTextBox,
		PanelColour,
		Size,
		Location,
		Text,
		Font
	}

	public class SubtitleControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Last RTF passed with the Text key, reloaded when the font size is reset to zero or less.
		/// </summary>
		private string			m_text = null;
		/// <summary>
		/// Zero or less means the RTF is shown with its own formatting and no restyling.
		/// </summary>
		private float			m_fontSize = 0;

		private int m_marginTop	 = 0;
		private int m_marginBottom = 0;
		private int m_marginLeft	 = 0;
		private int m_marginRight	 = 0;

		private Panel				basePanel;
		private RichTextBox		textRichTextBox;
		
		public bool bVideoWindow;
		private System.ComponentModel.Container components = null;

		public SubtitleControl()
		{
			InitializeComponent();  
			m_marginTop		= 0;
			m_marginLeft	= 0;
			m_marginRight	= 0;
			m_marginBottom	= 0;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.basePanel = new System.Windows.Forms.Panel();
			this.textRichTextBox = new System.Windows.Forms.RichTextBox();
			this.basePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// basePanel
			// 
			this.basePanel.BackColor = System.Drawing.Color.White;
			this.basePanel.Controls.Add(this.textRichTextBox);
			this.basePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.basePanel.Location = new System.Drawing.Point(0, 0);
			this.basePanel.Name = "basePanel";
			this.basePanel.Size = new System.Drawing.Size(356, 216);
			this.basePanel.TabIndex = 0;
			// 
			// textRichTextBox
			// 
			this.textRichTextBox.BackColor = System.Drawing.Color.White;
			this.textRichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textRichTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textRichTextBox.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(1)), ((System.Byte)(1)), ((System.Byte)(1)));
			this.textRichTextBox.Location = new System.Drawing.Point(0, 0);
			this.textRichTextBox.Margin = new System.Windows.Forms.Padding(0);
			this.textRichTextBox.Name = "textRichTextBox";
			this.textRichTextBox.ReadOnly = true;
			this.textRichTextBox.Size = new System.Drawing.Size(356, 216);
			this.textRichTextBox.TabIndex = 0;
			this.textRichTextBox.Text = "";
			this.textRichTextBox.ContentsResized += new ContentsResizedEventHandler(textRichTextBox_ContentsResized);
			// 
			// SubtitleControl
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.basePanel);
			this.Name = "SubtitleControl";
			this.Size = new System.Drawing.Size(356, 216);
			this.basePanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		public void SetProperty( SubtitlePropertyType property, object item )
		{
			switch (  property )
			{
				case SubtitlePropertyType.Size :
					try
					{
						Size = (System.Drawing.Size)item;
						basePanel.Size = (System.Drawing.Size)item;
						// The text box is inset by the stored margins, for example a 296x80 size
						// with 5 on each side gives 286x70.
						textRichTextBox.Size = new System.Drawing.Size(
							(basePanel.Width - (m_marginLeft + m_marginRight)), 
							(basePanel.Height - (m_marginTop + m_marginBottom)));						
					}
					catch
					{
						throw;
					}
					break;

				case SubtitlePropertyType.Location :
					Location = (System.Drawing.Point)item;
					// Places the control itself and puts the text box at the margin offset inside
					// the panel.
					textRichTextBox.Location = new System.Drawing.Point( 
						m_marginLeft, 
						m_marginTop );
					break;

				case SubtitlePropertyType.PanelColour :
					textRichTextBox.BackColor = (System.Drawing.Color)item;
					break;

				case SubtitlePropertyType.MarginTopTextBox :
					m_marginTop = (int)item;
					// Moves the text box at once, but its height only shrinks at the next Size
					// call.
					textRichTextBox.Location = new System.Drawing.Point( 
						m_marginLeft, 
						m_marginTop );
					break;

				case SubtitlePropertyType.MarginBottomTextBox :
					// Only stored. It is applied by the next Size call.
					m_marginBottom = (int)item;
					break;

				case SubtitlePropertyType.MarginLeftTextBox :
					m_marginLeft = (int)item;
					textRichTextBox.Location = new System.Drawing.Point( 
						m_marginLeft, 
						m_marginTop );
					break;

				case SubtitlePropertyType.MarginRightTextBox :
					// Only stored. It is applied by the next Size call.
					m_marginRight = (int)item;
					break;

				case SubtitlePropertyType.Text :
					// Stored before formatting so the Font key can reload it later.
					m_text = (string)item;
					if (m_fontSize > 0)
					{
						this.BorderStyle = BorderStyle.None;
						this.basePanel.BorderStyle = BorderStyle.None;
						this.textRichTextBox.BorderStyle = BorderStyle.None;
						string str=(string)item;
						// A null or empty value clears the box instead of being assigned as RTF.
						if (str != null && str.Length > 0)
						{
							this.textRichTextBox.Rtf = (string)item;
						}
						else
						{
							this.textRichTextBox.Clear();
						}
                        // Selects the first character to read its font, so the family and style
                        // are kept while only the size is replaced.
                        textRichTextBox.SelectionStart = 0;
                        textRichTextBox.SelectionLength = 1;
                        Font fnt = textRichTextBox.TextLength > 0 ? textRichTextBox.SelectionFont : textRichTextBox.Font; // Mono's SelectionFont fails past the end of an empty box
                        textRichTextBox.SelectAll();
                        textRichTextBox.SelectionBackColor = System.Drawing.Color.Black;
                        // The size is in pixels, so m_fontSize is a pixel height, not a point
                        // size.
                        textRichTextBox.SelectionFont = new System.Drawing.Font(fnt.FontFamily.Name, m_fontSize, fnt.Style,System.Drawing.GraphicsUnit.Pixel);
                        textRichTextBox.SelectionColor = System.Drawing.Color.White;
                        textRichTextBox.DeselectAll();                        
					}
					else
					{
						// With no font size set, the RTF is shown as given, with no color or size
						// changes.
						this.textRichTextBox.Rtf = (string)item ?? ""; // Mono's Rtf refuses null, which clears the box on .NET
					}
					break;

				case SubtitlePropertyType.Font :
					// Requires a boxed float. The restyle below applies to whatever text is
					// already loaded.
					m_fontSize = (float)item;
					if (m_fontSize > 0)
					{
						this.BorderStyle = BorderStyle.None;
						this.basePanel.BorderStyle = BorderStyle.None;
						this.textRichTextBox.BorderStyle = BorderStyle.None;
                        textRichTextBox.SelectionStart = 0;
                        textRichTextBox.SelectionLength = 1;
                        Font fnt = textRichTextBox.TextLength > 0 ? textRichTextBox.SelectionFont : textRichTextBox.Font; // Mono's SelectionFont fails past the end of an empty box
                        textRichTextBox.SelectAll();
                        textRichTextBox.SelectionBackColor = System.Drawing.Color.Black;
                        textRichTextBox.SelectionFont = new System.Drawing.Font(fnt.FontFamily.Name, m_fontSize, fnt.Style,System.Drawing.GraphicsUnit.Pixel);
                        textRichTextBox.SelectionColor = System.Drawing.Color.White;
                        textRichTextBox.DeselectAll();
					}
					else
					{
						// Replacing the content with the stored RTF drops the earlier
						// white-on-black styling.
						this.textRichTextBox.Rtf = m_text ?? "";
					}
					break;

				default :
					return;
			}
		}

		/// <summary>
		/// Grows the parent to the content height plus 50, for example 100 against a 120-high
		/// parent gives 150. It never shrinks the parent and requires Parent to be set.
		/// </summary>
		private void textRichTextBox_ContentsResized(object sender, ContentsResizedEventArgs e)
		{
			Rectangle newRectangle = e.NewRectangle;
			if (newRectangle.Height + 50 > this.Parent.Height)
			{
				this.Parent.Height = e.NewRectangle.Height + 50;
			}
		}
	}
}

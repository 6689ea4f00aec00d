/*
 * Holds a text shape that is painted with DrawString and edited through a multiline TextBox placed
 * over its rectangle. New instances copy the static "latest" font family, size and style, so the
 * caller sets those before creating text. Draw rebuilds the font on each paint, syncs the text
 * box's font, colour, location and size, and, while the shape is editable, adds the box to the
 * canvas and focuses it. When the box loses focus, a changed text is first recorded for undo on
 * the canvas and then passed to the canvas's ChangeText and TextChanged. Serialization stores the
 * text, the font family name, the size and the style as an int before the base fields.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

namespace DrawControl
{
    [Serializable()]
	public class GraphText : GraphRectangle
	{
		#region Kanta-atribuutit
        /// <summary>
        /// True for text made by the internal constructor. When the first edit ends, it makes the
        /// undo entry the added object instead of the old text.
        /// </summary>
        private bool justCreated;
        private string textString;
        /// <summary>
        /// Built on each changed edit as [stamp, previous text] and handed to the canvas as
        /// UndoText.
        /// </summary>
        private System.Collections.ArrayList undoText;
        /// <summary>
        /// Default font settings for the next text created. Each instance copies them once in its
        /// constructor.
        /// </summary>
        private static System.Drawing.FontFamily latestFontFamily = System.Drawing.FontFamily.GenericSansSerif;
        private static float latestFontSize = 12;
        private static FontStyle latestFontStyle = FontStyle.Regular;
        private FontFamily fontFamily;
        private float fontSize;
        private FontStyle fontStyle;
        private System.Windows.Forms.TextBox textBox;
        /// <summary>
        /// While true, Draw adds the text box to the canvas and focuses it. Losing focus sets it
        /// back to false.
        /// </summary>
        private bool tbEditable;
        /// <summary>
        /// Canvas that the LostFocus handler reports edits to.
        /// </summary>
        private DrawControl.Canvas textCanvas;
        [NonSerialized]
        private Font drawFont;
		#endregion

		#region Property-metodit
        internal bool JustCreated
        {
            set
            {
                this.justCreated = value;
            }
        }
        internal System.Windows.Forms.TextBox TextBox
        {
            get { return this.textBox; }
        }

        internal string Text
        {
            get
            {
                return this.textString;
            }
            set
            {
                this.textString = value;
            }
        }
        internal DrawControl.Canvas TextCanvas
        {
            set { this.textCanvas = value; }
        }
        internal bool Editable
        {
            set
            {
                this.tbEditable = value;
            }
        }
        internal System.Drawing.FontFamily FontFamily
        {
            get { return this.fontFamily; }
            set { this.fontFamily = value; }
        }
        internal float FontSize
        {
            get { return this.fontSize; }
            set { this.fontSize = value; }
        }
        internal FontStyle FontStyle
        {
            get { return this.fontStyle; }
            
            set { this.fontStyle = value; }
        }

        internal static System.Drawing.FontFamily LatestFontFamily
        {
            set { latestFontFamily = value; }
        }
        internal static float LatestFontSize
        {
            set { latestFontSize = value; }
        }
        internal static FontStyle LatestFontStyle
        {

            set { latestFontStyle = value; }
        }
		#endregion

		#region Rakentaja ja Finalisoija
		public GraphText() : base()
		{
            this.fontFamily = latestFontFamily;
            this.fontSize = latestFontSize;
            this.fontStyle = latestFontStyle;
            this.textBox = new System.Windows.Forms.TextBox();
            this.textBox.Location = new Point(this.MyBounds().X, this.MyBounds().Y);
            this.textBox.Size = new Size(this.MyBounds().Width, this.MyBounds().Height);
            this.textBox.Multiline = true;
            this.textBox.LostFocus += new EventHandler(textBox_LostFocus);
            // The rectangle is copied from the bounds that were just used for the text box.
            rectangle = new Rectangle(this.MyBounds().X, this.MyBounds().Y,
                this.MyBounds().Width, this.MyBounds().Height);

            this.Initialize();
		}


        internal GraphText(int x, int y, int aWidth, int aHeight)
		{
            this.fontFamily = latestFontFamily;
            this.fontSize = latestFontSize;
            this.fontStyle = latestFontStyle;
            // The text box is created only when no box exists yet.
            if (this.textBox == null)
            {
                this.textBox = new System.Windows.Forms.TextBox();
            }
            this.textBox.Location = new Point(x, y);
            this.textBox.Size = new Size(aWidth, aHeight);
            this.textBox.Multiline = true;
            this.textBox.LostFocus += new EventHandler(textBox_LostFocus);
            rectangle = new Rectangle(x, y, aWidth, aHeight);
			this.Initialize();
            // Set after Initialize, so the first edit of this text is recorded for undo as an
            // added object.
            this.justCreated = true;
		}
		#endregion

        protected GraphText(SerializationInfo info, StreamingContext context)
		{
            // Loads a temporary instance of the stored type, then copies its rectangle, text and
            // font settings here.
            GraphText tempGraph = (GraphText)Assembly.GetExecutingAssembly().
                CreateInstance(info.GetString(string.Format(CultureInfo.InvariantCulture,
                "{0}{1}", "Type", 0)));

            tempGraph.LoadFromStream(info, 0);
            this.SetRectangle(tempGraph.rectangle.X, tempGraph.rectangle.Y,
                tempGraph.rectangle.Width, tempGraph.rectangle.Height);
            this.Text = tempGraph.Text;
            this.FontFamily = tempGraph.FontFamily;
            this.FontSize = tempGraph.FontSize;
            this.FontStyle = tempGraph.FontStyle;
            // Restored text starts non-editable, so Draw only paints it.
            this.tbEditable = false;
            if (this.textBox == null)
            {
                this.textBox = new System.Windows.Forms.TextBox();
            }
            this.textBox.Location = new Point(this.MyBounds().X, this.MyBounds().Y);
            this.textBox.Size = new Size(this.MyBounds().Width, this.MyBounds().Height);
            this.textBox.Multiline = true;
            this.textBox.LostFocus += new EventHandler(textBox_LostFocus);
            // The box starts with the restored text, so the LostFocus handler sees a change only
            // after the user edits it.
            this.textBox.Text = this.textString;
            this.InitSerialized(info);
		}

        #region Julkiset Metodit

        internal override void Draw(Canvas canvas, Graphics g)
        {
            // A new font is built on every paint from the current family, size and style.
            Font font1 = new Font(this.fontFamily, this.fontSize, this.fontStyle);
            SolidBrush solidBrush1 = new SolidBrush(penColor);
            this.textBox.Font = font1;
            // A text box keeps its old font when the new one is equal, so only a font it took replaces the kept one.
            if (this.textBox.Font == font1)
            {
                if (this.drawFont != null)
                {
                    this.drawFont.Dispose();
                }
                this.drawFont = font1;
            }
            this.textBox.ForeColor = penColor;
            this.textBox.Location = new Point(this.MyBounds().X, this.MyBounds().Y);
            this.textBox.Size = new Size(this.MyBounds().Width, this.MyBounds().Height);


            if (this.tbEditable)
            {
                // A text loaded from a file or received with the whole board has no canvas until it is edited.
                this.textCanvas = canvas;
                canvas.Controls.Add(this.textBox);
                this.textBox.Focus();
            }

            // The text is painted whether or not the box is shown. The brush is disposed at once,
            // and the font is disposed only when the box did not keep it.
            g.DrawString(this.textString, font1, solidBrush1, GraphRectangle.Convert(this.rectangle));
            solidBrush1.Dispose();
            if (font1 != this.drawFont)
            {
                font1.Dispose();
            }

        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
            info.AddValue(string.Format("{0}{1}", "Type", 0), this.GetType().FullName);
            this.SaveToStream(info, 0);
		}
        #endregion

        #region Yksityiset Metodit
        /// <summary>
        /// The change test compares the box text with textString, which still holds the old text.
        /// Example: old "abc", box "abcd", not just created: UndoText becomes [Stamp, "abc"] before
        /// ChangeText receives "abcd". When nothing changed, no undo entry is made and only editing
        /// is switched off.
        /// </summary>
        private void textBox_LostFocus(object sender, EventArgs e)
        {
            if (!((TextBox)sender).Text.Equals(this.textString))
            {
                if (this.justCreated == false)
                {
                    this.textCanvas.setUndoMembersNull();
                    this.undoText = new ArrayList();
                    this.undoText.Add(((DrawControl.GraphBase)this).Stamp);
                    this.undoText.Add(this.textString);
                    this.textCanvas.UndoText = this.undoText;
                    this.textCanvas.SetUndoStatus(true);
                }
                else
                {
                    this.textCanvas.setUndoMembersNull();
                    this.textCanvas.UndoAddedObject = this;
                    this.textCanvas.SetUndoStatus(true);
                }
                // Runs after the undo entry is stored, so the entry holds the text as it was
                // before this edit.
                this.textCanvas.ChangeText(((DrawControl.GraphBase)this).Stamp, this.textBox.Text);
                this.textCanvas.TextChanged(((DrawControl.GraphBase)this).Stamp, this.textString);
            }
            // Editing ends on every loss of focus, changed or not, so the next Draw no longer
            // re-adds and focuses the box.
            this.tbEditable = false;
        }

        protected override void SaveToStream(SerializationInfo info, int orderNumber)
        {
            info.AddValue(string.Format(CultureInfo.InvariantCulture,
                "{0}{1}", "Text", orderNumber), this.Text);
            info.AddValue(string.Format(CultureInfo.InvariantCulture,
                "{0}{1}", "FontFamily", orderNumber), this.FontFamily.Name);
            info.AddValue(string.Format(CultureInfo.InvariantCulture,
                "{0}{1}", "FontSize", orderNumber), this.FontSize);
            // The style is saved as an int and cast back to FontStyle on load. Combined flags such
            // as Bold | Italic survive as one number.
            info.AddValue(string.Format(CultureInfo.InvariantCulture,
                "{0}{1}", "FontStyle", orderNumber), (int)this.FontStyle);
            base.SaveToStream(info, orderNumber);
        }


        protected override void LoadFromStream(SerializationInfo info, int orderNumber)
        {

            this.Text = (string)info.GetValue(string.Format(CultureInfo.InvariantCulture,
                "{0}{1}", "Text", orderNumber), typeof(string));
            this.FontFamily = new FontFamily((string)info.GetValue(string.Format(CultureInfo.InvariantCulture,
                    "{0}{1}", "FontFamily", orderNumber), typeof(string)));
            this.FontSize = (float)info.GetValue(string.Format(CultureInfo.InvariantCulture,
                "{0}{1}", "FontSize", orderNumber), typeof(float));
            this.FontStyle = (FontStyle)info.GetValue(string.Format(CultureInfo.InvariantCulture,
                "{0}{1}", "FontStyle", orderNumber), typeof(int));
            base.LoadFromStream(info, orderNumber);
        }
        #endregion
	}
}

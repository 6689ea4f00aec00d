using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Pridelio.ActivationTool.Controls
{
    /// <summary>
    /// Progress bar drawn in steps. Between Start and Stop a timer advances the position; with
    /// IsCycle it starts again from PositionMin after PositionMax.
    /// </summary>
    public class XpProgressBar : Control
    {
        private readonly Timer timer = new Timer();
        private int position;

        public XpProgressBar()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            ColorBackGround = Color.White;
            ColorBarBorder = Color.White;
            ColorBarCenter = Color.Green;
            ColorText = Color.Black;
            PositionMax = 100;
            SteepWidth = 10;
            timer.Interval = 100;
            timer.Tick += delegate { Position = position >= PositionMax ? (IsCycle ? PositionMin : PositionMax) : position + 5; };
        }

        public Color ColorBackGround { get; set; }
        public Color ColorBarBorder { get; set; }
        public Color ColorBarCenter { get; set; }
        public Color ColorText { get; set; }
        public bool IsCycle { get; set; }
        public int PositionMin { get; set; }
        public int PositionMax { get; set; }
        public int SteepWidth { get; set; }

        public int Position
        {
            get { return position; }
            set
            {
                position = value < PositionMin ? PositionMin : value > PositionMax ? PositionMax : value;
                Invalidate();
            }
        }

        public void Start()
        {
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(ColorBackGround);
            int range = PositionMax - PositionMin;
            int filled = range <= 0 ? 0 : (Width - 2) * (position - PositionMin) / range;
            using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, 1, System.Math.Max(Height, 1)), ColorBarBorder, ColorBarCenter, LinearGradientMode.Vertical))
            {
                brush.SetBlendTriangularShape(0.5f);
                for (int x = 1; x < filled; x += SteepWidth + 2)
                {
                    e.Graphics.FillRectangle(brush, x, 1, System.Math.Min(SteepWidth, filled - x), Height - 2);
                }
            }
            if (!string.IsNullOrEmpty(Text))
            {
                TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ColorText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

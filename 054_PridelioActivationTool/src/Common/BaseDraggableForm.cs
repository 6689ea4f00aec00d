/*
 * Lets the user move the form by dragging it with the left mouse button. The constructor hooks the
 * three mouse handlers. Those handlers share the dragging flag and the grab offset, which are set
 * on press, used on move and cleared on release.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Pridelio.ActivationTool.Common
{
    public class BaseDraggableForm : Form
    {
        public BaseDraggableForm()
        {
            InitializeComponent();
        }

        protected void InitializeComponent()
        {
            MouseDown += OnMouseDown;
            MouseMove += OnMouseMove;
            MouseUp += OnMouseUp;
        }

        private bool dragging = false;
        private Point offset;

        protected void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                dragging = true;
                // The offset is the press point in client coordinates, which is the spot that
                // should stay under the cursor.
                offset = new Point(e.X, e.Y);
            }
        }

        protected void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                // The mouse position is also in client coordinates, so the form shifts by the
                // cursor's distance from the grab point. For example, with offset (10,5) and the
                // mouse at (14,5), the form moves 4 pixels right.
                this.SetBounds(this.Left + e.X - offset.X, this.Top + e.Y - offset.Y, this.Width, this.Height);
            }
        }

        protected void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                dragging = false;
            }
        }
    }
}

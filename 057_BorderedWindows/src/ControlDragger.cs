using System.Drawing;
using System.Windows.Forms;

namespace BorderedWindows
{
	/// <summary>
	/// Lets the borderless form be moved by dragging the controls attached to it with the left
	/// mouse button.
	/// </summary>
	public class ControlDragger
	{
		private Form m_form;
		private Point m_dragStart;
		private bool m_dragging;

		public ControlDragger(Form a_form)
		{
			m_form = a_form;
		}

		public void AttachDrag(Control a_control)
		{
			a_control.MouseDown += this.BeginDrag;
			a_control.MouseMove += this.Drag;
			a_control.MouseUp += this.EndDrag;
		}

		private void BeginDrag(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left || m_form.WindowState == FormWindowState.Maximized)
				return;
			m_dragging = true;
			m_dragStart = e.Location;
		}

		// The control moves with the form, so the pointer offset from the press point is the step.
		private void Drag(object sender, MouseEventArgs e)
		{
			if (m_dragging)
				m_form.Location = new Point(m_form.Left + e.X - m_dragStart.X, m_form.Top + e.Y - m_dragStart.Y);
		}

		private void EndDrag(object sender, MouseEventArgs e)
		{
			m_dragging = false;
		}
	}
}

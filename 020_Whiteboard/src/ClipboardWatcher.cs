/*
 * The clipboard-change signal under X11, where the clipboard viewer chain of user32 does not
 * exist: the XFixes extension reports each new owner of the CLIPBOARD selection, and the
 * watcher thread hands each report to the form's thread.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Whiteboard
{
	internal class ClipboardWatcher
	{
		private const int XFixesSetSelectionOwnerNotifyMask = 1;
		private Control owner;
		private MethodInvoker changed;
		private volatile bool watching = true;

		[DllImport("libX11.so.6")]
		private static extern IntPtr XOpenDisplay(IntPtr displayName);
		[DllImport("libX11.so.6")]
		private static extern IntPtr XDefaultRootWindow(IntPtr display);
		[DllImport("libX11.so.6")]
		private static extern IntPtr XInternAtom(IntPtr display, string atomName, bool onlyIfExists);
		[DllImport("libX11.so.6")]
		private static extern int XPending(IntPtr display);
		[DllImport("libX11.so.6")]
		private static extern int XNextEvent(IntPtr display, byte[] xEvent);
		[DllImport("libX11.so.6")]
		private static extern int XCloseDisplay(IntPtr display);
		[DllImport("libXfixes.so.3")]
		private static extern int XFixesQueryVersion(IntPtr display, ref int major, ref int minor);
		[DllImport("libXfixes.so.3")]
		private static extern void XFixesSelectSelectionInput(IntPtr display, IntPtr window, IntPtr selection, IntPtr eventMask);

		internal ClipboardWatcher(Control owner, MethodInvoker changed)
		{
			this.owner = owner;
			this.changed = changed;
			Thread thread = new Thread(new ThreadStart(this.Watch));
			thread.IsBackground = true;
			thread.Start();
		}

		internal void Stop()
		{
			watching = false;
		}

		private void Watch()
		{
			IntPtr display = XOpenDisplay(IntPtr.Zero);
			int major = 5, minor = 0;
			XFixesQueryVersion(display, ref major, ref minor);
			XFixesSelectSelectionInput(display, XDefaultRootWindow(display), XInternAtom(display, "CLIPBOARD", false), (IntPtr)XFixesSetSelectionOwnerNotifyMask);
			byte[] xEvent = new byte[192];
			while (watching)
			{
				if (XPending(display) > 0)
				{
					XNextEvent(display, xEvent);
					if (watching)
						owner.BeginInvoke(changed);
				}
				else
					Thread.Sleep(200);
			}
			XCloseDisplay(display);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace PlayerUI.Tests
{
	// Pumps messages, finds child controls and raises a control's own input events, as a real pointer would.
	static class Ui
	{
		public static bool Within(int milliseconds, Func<bool> condition)
		{
			for (int waited = 0; !condition(); waited += 20)
			{
				if (waited > milliseconds) return false;
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return true;
		}

		public static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

		public static T Open<T>() where T : Form => Application.OpenForms.OfType<T>().LastOrDefault();

		public static void Raise(Control c, string name, object args) =>
			typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null).Invoke(c, new[] { args });
	}
}

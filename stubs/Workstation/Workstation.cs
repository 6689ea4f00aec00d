// Stand-in for the Windows workstation control (locking the screen, keyboard and mouse, watching and closing
// applications, starting programs on a student's machine). None of that has a meaning here: the property sets
// are taken and ignored, and the application list is the list of this machine's running processes.
using System.Diagnostics;
using EvbeVel;

namespace Workstation
{
	internal static class Processes
	{
		public static void List(SYNEVELApplicationList a_List)
		{
			foreach (Process process in Process.GetProcesses())
			{
				string name = process.ProcessName;
				if (!a_List.ContainsKey(name))
					a_List.Add(name, process.MainWindowTitle.Length != 0 ? process.MainWindowTitle : name);
			}
		}
	}
}

namespace WorkstationUtil
{
	public class CWorkstationUtil : System.IDisposable
	{
		private IWorkstationUtilOwner m_Owner;

		public CWorkstationUtil(IWorkstationUtilOwner a_Owner)
		{
			m_Owner = a_Owner;
		}

		public void TCMProcessDocPropertySet(SYNEVELPropertyBag a_Bag) { }

		public void TCMProcessPgrPropertySet(SYNEVELPropertyBag a_Bag) { }

		public void TCMProcessWksPropertySet(SYNEVELPropertyBag a_Bag) { }

		public void GetApplicationList(ref SYNEVELApplicationList a_List)
		{
			if (a_List == null)
				a_List = new SYNEVELApplicationList();
			Workstation.Processes.List(a_List);
		}

		public void Dispose()
		{
			m_Owner = null;
		}
	}
}

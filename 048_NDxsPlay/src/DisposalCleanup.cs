namespace NDxsPlay
{
	using System;
	using System.Runtime.InteropServices;
	using System.Collections;
	using System.Security.Permissions;

	/// <summary>
	/// Keeps track of anything that needs to later be cleaned up via
	/// the IDisposable interface.  Items are cleaned up in the order
	/// that they are added.
	/// </summary>
	[PermissionSet(SecurityAction.Demand,Name="FullTrust")]
	public class DisposalCleanup : IDisposable
	{
		private ArrayList toDispose = new ArrayList();

		int nCount = 0;
		/// <summary>
		/// Add one or more objects to the cleanup list.
		/// </summary>
		/// <param name="toDispose">Comma separated list of objects to cleanup.</param>
		/// <remarks>
		/// Any object can be added to the DisposalCleanup.  If it implements the
		/// IDispose interface, it is cleaned up by calling its Dispose method.  If
		/// it is an pointer, it is freed as an unmanaged object.  In all other cases
		/// it is freed as a COM object.  Null objects are skipped.</remarks>
		public void Add(params object[] toDispose)
		{
			// If we're already disposed then we're being used incorrectly.
			if (this.toDispose == null)
				throw new ObjectDisposedException(GetType().Name);

			if (toDispose != null)
			{
				foreach (object toClean in toDispose)
				{
					if (toClean != null)
					{
						if ((toClean is IDisposable) ||
							(toClean.GetType().IsCOMObject) ||
							(toClean is IntPtr))
						{
							this.toDispose.Add(toClean);
						}
					}
				}
			}
		}

		/// <summary>
		/// Cleans up every object on the list.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Called by Dispose and the sub-class finalizer (if any)
		/// </summary>
		/// <param name="disposing">True if called via Dispose()</param>
		/// <remarks>
		/// Cleanup items in the order that they were added.
		/// </remarks>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing && (toDispose != null))
			{
				foreach (object toClean in toDispose)
					CleanObject(toClean);
				this.toDispose = null;
			}	
		}

		private void CleanObject(object toDispose)
		{
			nCount++;
			if (toDispose is IDisposable)
			{
				((IDisposable)toDispose).Dispose();
			}
			else if (toDispose is System.IntPtr)
			{
				Marshal.Release((IntPtr)toDispose);
			}
			else if (toDispose.GetType().IsCOMObject)
			{
				Marshal.ReleaseComObject(toDispose);
			}	
		}

	}

}

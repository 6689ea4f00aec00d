/*
 * Queues player event codes on a hidden form under a lock and passes them one at a time to
 * iOpenDelegate. Calls and EventCallback append to the tail, and CallsOnTop puts an entry at the
 * head. FireNext hands the head entry to the delegate. Every method holds the monitor on
 * eventcalls, so adding and consuming never overlap. A one-millisecond timer, switched by
 * setresetting, raises OnTimer on the form's thread.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using NCommon;


namespace NPlayerApi
{
	public partial class DummyForm : System.Windows.Forms.Form
	{
		private bool pending=false;
		static private Mutex mutex= new Mutex();
		public bool iOpened = false;
		public bool resetting =false;
		/// <summary>
		/// The queue is also the lock object for every method. Entries are boxed event codes, with
		/// the oldest at index 0.
		/// </summary>
		public ArrayList eventcalls;
		public eventcalldelegate iOpenDelegate;
		public System.Windows.Forms.Timer open_timer;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// This only enables or stops open_timer; the resetting field is left unchanged.
		/// </summary>
		public void setresetting(bool aresetting)
		{
			open_timer.Enabled=aresetting;
		}

		public DummyForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			resetting=false;
			
			eventcalls = new ArrayList();
			System.Collections.ArrayList.Synchronized(eventcalls);
		}

		public void EventCallback(TEventCallback aEventCallback)
		{
			Exception exep = null;
			object ec;

			ec = new object();
			ec = aEventCallback;
			Monitor.Enter(eventcalls);
			try
			{
				try
				{
					eventcalls.Add(ec);
				}
				catch(Exception ex)
				{
					exep = ex;
					
					System.Diagnostics.Debug.WriteLine(exep.ToString());
					throw(exep);
				}
			}
			finally
			{
				Monitor.Exit(eventcalls);
			}
		}
	
		public void Calls(TEventCall aEventcall)
		{
			Exception exep = null;
			object cs;
			
			cs = new object();
			cs = aEventcall;
			Monitor.Enter(eventcalls);
			try
			{
				try
				{
					eventcalls.Add(cs);
				}
				catch(Exception ex)
				{
					exep = ex;
					
					System.Diagnostics.Debug.WriteLine(exep.ToString());
					throw(exep);
				}
			}
			finally
			{
				Monitor.Exit(eventcalls);
			}
		}

		public void CallsOnTop(TEventCall aEventcall)
		{
			Exception exep = null;
			object cs;
			
			cs = new object();
			cs = aEventcall;
			Monitor.Enter(eventcalls);
			try
			{
				try
				{
					// Index 0 makes this the entry FireNext handles next, ahead of everything
					// queued earlier.
					eventcalls.Insert(0, cs);
				}
				catch(Exception ex)
				{
					exep = ex;
					
					System.Diagnostics.Debug.WriteLine(exep.ToString());
					throw(exep);
				}
			}
			finally
			{
				Monitor.Exit(eventcalls);
			}
		}
		public void FireNext()
		{
			Exception exep = null;
			TError lError = TError.iOpenResetCompleted;
			TEventCall lEventcall = new TEventCall();

			Monitor.Enter(eventcalls);
			try
			{
				try
				{
					if(eventcalls.Count > 0)
					{
						// The head entry is read through its numeric value, so any queued entry
						// must convert to Int64.
						lEventcall = (TEventCall)(int) Convert.ToInt64(eventcalls[0]);
						// The delegate runs while the lock is held, so callers that add entries
						// block until it returns.
						lError = iOpenDelegate((TEventCall)lEventcall);
						// A busy answer leaves the entry at the head for the next FireNext to
						// retry. For example, with [A, B] and A busy, B waits until A is accepted.
						if(lError != TError.iOpenResetBusy)
						{
							eventcalls.RemoveAt(0);
						}
					}
				}
				catch(Exception ex)
				{
					// Failures, including a null iOpenDelegate, are written to debug output and
					// rethrown, and the finally block still releases the lock.
					exep = ex;
					
					System.Diagnostics.Debug.WriteLine(exep.ToString());
					throw(exep);
				}
			}
			finally
			{
				Monitor.Exit(eventcalls);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// open_timer
			// 
			this.components = new System.ComponentModel.Container();
			this.open_timer = new System.Windows.Forms.Timer(components);
			this.open_timer.Interval = 1;
			this.open_timer.Start();
			this.open_timer.Tick += new System.EventHandler(this.OnTimer);
			// 
			// DummyForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Name = "DummyForm";
			this.Text = "DummyForm";
			this.Load += new System.EventHandler(this.DummyForm_Load);

		}
		#endregion

		/// <summary>
		/// Hands the queue's next entry to iOpenDelegate, except while the player resets.
		/// </summary>
		private void OnTimer(object sender, System.EventArgs e)
		{
			if(!resetting && iOpenDelegate != null)
			{
				FireNext();
			}
		}

		private void DummyForm_Load(object sender, System.EventArgs e)
		{
			// deze form wil je niet zien.
			this.Visible = false;
		}
	}
}

/*
 * Wraps one AsfStream streamer bound to a video device and runs the commands and settings dialog
 * that the control's worker thread forwards to it. The constructor picks the settings file and a
 * per-device number. Start and Stop are guarded by isRunning, so repeated calls do nothing, and
 * StartStop toggles between them. Status and file lists are rebuilt on each request and handed
 * back through ref parameters.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using AsfStream;

namespace StreamerBridge
{
	internal class StreamerSession
	{
		public delegate void ShowDialogCallback(Form p0, Form p1);

		private int videoDeviceIndex;

		private AsfStream.StreamSettingsForm settingsForm;

		private AsfStream.StreamerContainer container;

		private bool isRunning;

		public StreamerSession(int a_VideoDeviceIndex, string a_StreamerName, string a_ConfigPath)
		{
			string configFile;
			// Without a folder the settings file goes to the temp folder; e.g. streamer "Cam" with
			// path C:\cfg uses C:\cfg\Cam.xml.
			if (a_ConfigPath == null)
			{
				configFile = $"{Path.GetTempPath()}\\{a_StreamerName}.xml";
			}
			else
			{
				configFile = $"{a_ConfigPath}\\{a_StreamerName}.xml";
			}
			isRunning = false;
			videoDeviceIndex = a_VideoDeviceIndex;
			// The third argument is the device index plus 8080, e.g. 8081 for device 1.
			container = new StreamerContainer(new AsfStream.Streamer(configFile, a_VideoDeviceIndex, a_VideoDeviceIndex + 8080));
		}

		public void ExecuteCommand(Streamer.Commands a_Command, Streamer.StreamerProperties a_Properties, ref ArrayList a_StatusList, ref ArrayList a_FileList)
		{
			switch (a_Command)
			{
			case Streamer.Commands.Start:
				StartStreamer();
				break;
			case Streamer.Commands.Stop:
				StopStreamer();
				break;
			case Streamer.Commands.StreamStatusList:
			{
				// Builds one fixed status entry describing a local stream rather than asking the
				// streamer.
				a_StatusList = new ArrayList();
				Hashtable hashtable = new Hashtable();
				hashtable.Add(Streamer.Properties.StreamName, "Tutor video stream");
				hashtable.Add(Streamer.Properties.Source, Streamer.HttpTexts.Values.Source.Local);
				hashtable.Add(Streamer.Properties.Public, "");
				hashtable.Add(Streamer.Properties.Player, "0");
				hashtable.Add(Streamer.Properties.Quality, Streamer.HttpTexts.Values.Quality.Best);
				hashtable.Add(Streamer.Properties.Size, Streamer.HttpTexts.Values.Size.D1);
				hashtable.Add(Streamer.Properties.Deinterlace, Streamer.HttpTexts.Values.Deinterlace.X);
				hashtable.Add(Streamer.Properties.Norm, Streamer.HttpTexts.Values.Norm.PAL);
				a_StatusList.Add(hashtable);
				break;
			}
			case Streamer.Commands.StreamFileList:
				a_FileList = new ArrayList();
				break;
			case Streamer.Commands.GetMmsFileURLIP:
				// Writes the result into the properties object passed with the request.
				a_Properties[Streamer.Properties.MmsURLIP] = container.Streamer.GetMmsURLIP();
				break;
			case Streamer.Commands.StartStop:
				if (isRunning)
				{
					StopStreamer();
				}
				else
				{
					StartStreamer();
				}
				break;
			default:
				// Defined commands without a case here are accepted and ignored; only values
				// outside the enum throw.
				if (!Enum.IsDefined(typeof(Streamer.Commands), a_Command))
				{
					throw new Streamer.Exceptions.CommandUnknownException();
				}
				break;
			}
		}

		public void StartStreamer()
		{
			if (!isRunning)
			{
				isRunning = true;
				container.Streamer.Start();
			}
		}

		public void StopStreamer()
		{
			if (isRunning)
			{
				isRunning = false;
				container.Streamer.Stop();
			}
		}

		public void ShowSettingsDialog()
		{
			if (settingsForm == null)
			{
				settingsForm = new AsfStream.StreamSettingsForm(container);
				settingsForm.TopMost = true;
				// The active form, possibly null, becomes the dialog's owner.
				Form parent = Form.ActiveForm;
				// The modal dialog blocks the worker thread until closed, so other queued requests
				// wait, and a non-null settingsForm during that time makes a repeat call skip.
				ShowDialogSafely(parent, settingsForm);
				settingsForm.BringToFront();
				// Disposed and cleared after closing so the next request builds a new form.
				settingsForm.Dispose();
				settingsForm = null;
			}
		}

		public void ShowDialogSafely(Form parent, Form dialog)
		{
			// Re-posts itself to the dialog's thread when called from another thread.
			if (dialog.InvokeRequired)
			{
				dialog.BeginInvoke(new ShowDialogCallback(ShowDialogSafely), parent, dialog);
				return;
			}
			if (parent != null)
			{
				if (dialog != null)
				{
					try
					{
						dialog.ShowDialog(parent);
					}
					catch (Exception)
					{
						// If showing with the owner throws, the dialog is shown without one.
						dialog.ShowDialog();
					}
				}
			}
			else if (dialog != null)
			{
				dialog.ShowDialog();
			}
		}

		public static ArrayList GetVideoDevices()
		{
			// The order of this list sets the indices used as server numbers and session
			// positions.
			return VideoCapture.VideoDevices;
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}
}

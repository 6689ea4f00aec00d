using System;
using System.Collections.Generic;

namespace Pridelio.Licensing
{
	/// <summary>
	///  Client extension that can be used to talk to Licensing Server. Extension connects to Roundabout
	///  server.
	/// </summary>
	public class ClientExtension
	{
		/// <summary>
		///  Delegate that is used to pass asynchronous results to the caller.
		/// </summary>
		/// <param name="command">command whose results this is</param>
		/// <param name="SWID">SWID that was used for the command</param>
		/// <param name="license">license, contains non null license object if server returned license information. Otherwise null.</param>
		/// <param name="result">Licensing server result</param>
		/// <param name="tag">caller tag</param>
		public delegate void LicenseResultHandler(ServerClientCommon.Command command, string SWID, License license, ServerClientCommon.Result result, Object tag);

		/// <summary>
		///  Delegate that is used to pass SWIDs and tag back to the caller.
		/// </summary>
		/// <param name="SWIDs"></param>
		public delegate void LicenseSWIDsHandler(List<SwidResult> SWIDs, Object tag);

		/// <summary>
		///  Delegate that is used to pass SWID result back to the caller.
		/// </summary>
		/// <param name="swidResult"></param>
		/// <param name="tag"></param>
		public delegate void LicenseSWIDCountHandler(SwidResult swidResult, Object tag);

		/// <summary>
		///  Called when aquire/release license command is sent to the Licensing Server. 
		/// </summary>
		public event LicenseResultHandler LicenseResult;

		/// <summary>
		///  Called when query SWIDS command is sent to the Licensing Server.
		/// </summary>
		public event LicenseSWIDsHandler LicenseSWIDs;

		/// <summary>
		///  Called when query license count command is sent to the Licensing Server.
		/// </summary>
		public event LicenseSWIDCountHandler LicenseSWIDCount;

		/// <summary>
		///  Actual Roundabout extension
		/// </summary>
		private Roundabout.ExtensionInterface m_ri;

		/// <summary>
		///  Constructor.
		/// </summary>
		/// <param name="i">Roundabout extension interface.</param>
		public ClientExtension(Roundabout.ExtensionInterface i)
		{
			m_ri = i;
			m_ri.DataReceived += new Roundabout.ClientEvents.DataReceivedCallback(Data_Receive);
		}

		/// <summary>
		///  Receives data from the Licensing Server.
		/// </summary>
		private void Data_Receive(Roundabout.IClient aFrom, byte[] aData)
		{
			RawPacket p = new RawPacket(aData);

			RawPacket.Property prop = p.GetType(0); // COMMAND
			if (prop == null) return;

			ServerClientCommon.Command commandType = (ServerClientCommon.Command)prop.ValueInt;
			prop = p.GetType(5);
			Object tag = null;
			if (prop != null) tag = BinarySerializer.Deserialize(prop.Data);

			switch (commandType)
			{
				case ServerClientCommon.Command.ListSWIDs: // List available SWIDs is a unique case
					{
						prop = p.GetType(2); // SWIDS_AND_COUNT
						if (prop == null) return;

						List<SwidResult> swidArray = new List<SwidResult>();

						foreach (string strSWIDResult in prop.ValueString.Split('|'))
						{
							string s = strSWIDResult;
							SwidResult swid = new SwidResult();

							// read trial date
							if (s.Contains("[T"))
							{
								int i = s.IndexOf("[T") + 2;
								int j = s.IndexOf("]", i);
								swid.ExpireDate = s.Substring(i, j - i);
								swid.IsTrial = true;

								// remove trial stuff from the string, the rest of the parsing can be done
								// by using the code below.
								s = s.Substring(0, i - 2) + s.Substring(j + 1, s.Length - j - 1);
							}

							string[] strings = s.Split('=');
							if (strings.Length == 2)
							{
								swid.SWID = strings[0];
								strings = strings[1].Split('/');

								if (strings.Length == 2)
								{
									swid.TotalLicenseCount = int.Parse(strings[0]);
									swid.AvailableLicenseCount = int.Parse(strings[1]);

									swidArray.Add(swid);
								}
							}
						}

						if (LicenseSWIDs != null)
							LicenseSWIDs(swidArray, tag);
					}
					break;
				
				case ServerClientCommon.Command.QueryLicenseCount:
					{
						string SWID = "";
						int totalLicenseCount = -1;
						int availableLicenseCount = -1;

						prop = p.GetType(2);
						if (prop == null) return;
						string[] values = prop.ValueString.Split('=');
						if (values.Length != 2) return;
						SWID = values[0];

						string[] strings = values[1].Split('/');
						if (strings.Length != 2) return;

						try
						{
							availableLicenseCount = int.Parse(strings[0]);
							totalLicenseCount = int.Parse(strings[1]);
						}
						catch
						{
							return;
						}

						SwidResult swid = new SwidResult();
						swid.SWID = SWID;
						swid.TotalLicenseCount = totalLicenseCount;
						swid.AvailableLicenseCount = availableLicenseCount;

						if (LicenseSWIDCount != null)
							LicenseSWIDCount(swid, tag);
					}

					break;

				case ServerClientCommon.Command.Aquire:	
					{
						prop = p.GetType(1);	// SWID
						if (prop == null)
							return;

						string SWID = prop.ValueString;	// get ourselves a copy

						prop = p.GetType(3);	// RESULT
						if (prop == null)
							return;

						ServerClientCommon.Result result = (ServerClientCommon.Result)prop.ValueInt;

						prop = p.GetType(4);	// LICENSE	(optional)
						License license = null;
						if (prop != null)
						{
							license = (License)BinarySerializer.Deserialize(prop.Data);
						}

						if (LicenseResult != null)
						{
							LicenseResult(commandType, SWID, license, result, tag);
						}
					}
					break;

				case ServerClientCommon.Command.Release:
					{
						prop = p.GetType(1);	// SWID
						if (prop == null)
							return;

						string SWID = prop.ValueString;	// get ourselves a copy

						prop = p.GetType(3);	// RESULT
						if (prop == null)
							return;

						ServerClientCommon.Result result = (ServerClientCommon.Result)prop.ValueInt;

						if (LicenseResult != null)
						{
							LicenseResult(commandType, SWID, null, result, tag);
						}
					}
					break;
			}
		}

		/// <summary>
		///  Queries license count from licensing server for specified SWID. License count is returned through LicenseSWIDCount callback.
		/// </summary>
		/// <param name="tag">Caller tag</param>
		public void QueryLicenseCount(Object tag, string SWID)
		{
			RawPacket p = new RawPacket();
			p.Add(new RawPacket.Property((byte)RawPacket.RawPackets.CMD, (int)ServerClientCommon.Command.QueryLicenseCount));
			p.Add(new RawPacket.Property((byte)RawPacket.RawPackets.SWID, SWID));
			if (tag != null)
			{
				byte[] data = BinarySerializer.Serialize(tag);
				p.Add(new RawPacket.Property((byte)RawPacket.RawPackets.TAG, data, 0, data.Length));
			}

			m_ri.SendDataToServer(p.Data, (int)p.DataLen);
		}

		/// <summary>
		///  Queries available SWIDs from licensing server. SWIDs are returned through LicenseSWIDs callback.
		/// </summary>
		/// <param name="tag">Caller tag</param>
		public void QueryAvailableSWIDs(Object tag)
		{
			RawPacket p = new RawPacket();
			p.Add(new RawPacket.Property((byte)RawPacket.RawPackets.CMD, (int)ServerClientCommon.Command.ListSWIDs));
			if (tag != null)
			{
				byte[] data = BinarySerializer.Serialize(tag);
				p.Add(new RawPacket.Property((byte)RawPacket.RawPackets.TAG, data, 0, data.Length));
			}

			m_ri.SendDataToServer(p.Data, (int)p.DataLen);
		}

		/// <summary>
		/// Asynchronously aquires a license. LicenseResult event is called after command is completed.
		/// </summary>
		/// <param name="SWID"></param>
		/// <param name="tag"></param>
		public void AquireLicense(string SWID, Object tag)
		{
			RawPacket p = new RawPacket();
			p.Add(new RawPacket.Property((byte)RawPacket.RawPackets.CMD, (int)ServerClientCommon.Command.Aquire));
			p.Add(new RawPacket.Property((byte)RawPacket.RawPackets.SWID, SWID));
			if (tag != null)
			{
				byte[] data = BinarySerializer.Serialize(tag);
				p.Add(new RawPacket.Property((byte)RawPacket.RawPackets.TAG, data, 0, data.Length));
			}
			m_ri.SendDataToServer(p.Data, (int)p.DataLen);
		}

		/// <summary>
		/// Asynchronously releases a license. LicenseResult is called after command is completed.
		/// </summary>
		/// <param name="SWID"></param>
		/// <param name="tag"></param>
		public void ReleaseLicense(string SWID, Object tag)
		{
			RawPacket p = new RawPacket();
			p.Add(new RawPacket.Property((byte)RawPacket.RawPackets.CMD, (int)ServerClientCommon.Command.Release));
			p.Add(new RawPacket.Property((byte)RawPacket.RawPackets.SWID, SWID));
			if (tag != null)
			{
				byte[] data = BinarySerializer.Serialize(tag);
				p.Add(new RawPacket.Property((byte)RawPacket.RawPackets.TAG, data, 0, data.Length));
			}
			m_ri.SendDataToServer(p.Data, (int)p.DataLen);
		}

		/// <summary>
		///  Releases all currently aquired licenses.
		/// </summary>
		public void ReleaseAllLicenses()
		{
			RawPacket p = new RawPacket();
			p.Add(new RawPacket.Property((byte)RawPacket.RawPackets.CMD, (int)ServerClientCommon.Command.ReleaseAll));

			m_ri.SendDataToServer(p.Data, (int)p.DataLen);
		}
	}
}

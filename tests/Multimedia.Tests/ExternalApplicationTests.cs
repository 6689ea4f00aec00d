using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using EvbeVel;
using Pridelio.ExternalApplicationUtil;
using Xunit;

namespace Multimedia.Tests
{
	public class ExternalApplicationTests
	{
		class Owner : IExternalAppUtilMessagingInteface
		{
			public readonly BlockingCollection<object[]> Got = new BlockingCollection<object[]>();
			public void ReceiveMessage(byte[] msg, int length, int msgid, object classroom, object destination) => Got.Add(new object[] { msgid, msg, classroom, destination });
			public object[] Next()
			{
				object[] m;
				if (!Got.TryTake(out m, 10000)) throw new TimeoutException();
				return m;
			}
		}

		class FailingSocketOwner : IExternalUtilSocketOwnerInterface
		{
			public int Opened;
			public void ConnectionStatusChanged(ExtUtilConnectionCommons.ConnectionState conState) { if (conState == ExtUtilConnectionCommons.ConnectionState.Open) Interlocked.Increment(ref Opened); }
			public void ReceiveData(DynamicByteQueue dataQueue, ref int utilId) { throw new InvalidOperationException("message the plug-in can't handle"); }
		}

		static TcpClient Accept(TcpListener listener)
		{
			var accept = listener.AcceptTcpClientAsync();
			Assert.True(accept.Wait(10000));
			return accept.Result;
		}

		[Fact]
		public void APlugInsConnectionComesBackAfterAFailedMessageAndStaysClosedOnceStopped()
		{
			ExtUtilConnectionCommons.Port = 27442;
			var listener = new TcpListener(IPAddress.Loopback, 27442);
			listener.Start();
			var owner = new FailingSocketOwner();
			var handler = ClientSocketHandler.GetClientSocketHandler(owner);
			try
			{
				handler.Start();
				using (TcpClient first = Accept(listener))
				{
					first.GetStream().Write(new byte[] { 1, 2, 3 }, 0, 3);
					using (TcpClient second = Accept(listener))
					{
						for (int i = 0; i < 100 && owner.Opened < 2; i++) Thread.Sleep(50);
						Assert.Equal(2, owner.Opened);
						Thread.Sleep(200);   // the new connection's receive is posted
						handler.Stop();
						Thread.Sleep(1000);
						Assert.False(listener.Pending());
					}
				}
			}
			finally
			{
				listener.Stop();
				ExtUtilConnectionCommons.Port = 2441;
			}
		}

		[Fact]
		public void SynevelAndAPlugInExchangeStartPropertiesAndDataOverTheLocalBridge()
		{
			ExtUtilConnectionCommons.Port = 27441;
			var synevelOwner = new Owner();
			var appOwner = new Owner();
			var synevel = ExternalAppUtilConnection.GetExtAppConnection(ExtUtilConnectionCommons.ConnectionType.SYNEVELConnection, synevelOwner);
			synevel.Start(14, "room", "lesson");
			// Data for a plug-in that has not connected yet waits for it.
			synevel.PassData(new byte[] { 1, 2, 3 }, 14, "room", "lesson");
			var app = ExternalAppUtilConnection.GetExtAppConnection(ExtUtilConnectionCommons.ConnectionType.ExtAppConnection, appOwner);
			try
			{
				app.Start(14, null, null);
				Assert.Equal(new object[] { 0, null, "room", "lesson" }, appOwner.Next());
				Assert.Equal(new object[] { 2, new byte[] { 1, 2, 3 }, "room", "lesson" }, appOwner.Next());

				synevel.Properties(14, "room", "lesson", new Hashtable { { "url", "http://127.0.0.1/" } });
				var properties = appOwner.Next();
				Assert.Equal(3, properties[0]);
				Assert.Equal("http://127.0.0.1/", ((Hashtable)new BinaryFormatter().Deserialize(new MemoryStream((byte[])properties[1])))["url"]);

				app.PassData(new byte[] { 9 }, "room", "lesson");
				var fromApp = synevelOwner.Next();
				Assert.Equal(2, fromApp[0]);
				byte[] wire = (byte[])fromApp[1];
				Assert.Equal(new byte[] { 9 }, ExternalApplicationUtilMessage.ParseMessage(ref wire).Payload);
				// A message carries strings as its classroom and destination, no other objects.
				byte[] other = new ExternalApplicationUtilMessage { Classroom = new Hashtable(), Destination = "lesson", Payload = new byte[] { 9 } }.GetBytes();
				Assert.Throws<ApplicationException>(() => ExternalApplicationUtilMessage.ParseMessage(ref other));
			}
			finally
			{
				app.Stop(14, null, null);
				synevel.Stop(14, "room", "lesson");
				ExtUtilConnectionCommons.Port = 2441;
			}
		}
	}
}

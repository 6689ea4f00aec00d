using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using NCommon;
using NPlayerApi;
using WIN32API.CORE.WinMM;
using Xunit;

namespace Player.Tests
{
	[Collection("Media")]
	public class NDirectXTests : System.IDisposable
	{
		readonly MediaFolder media;
		readonly CPlayerApi player = new CPlayerApi();
		readonly List<TEventCallback> events = new List<TEventCallback>();

		public NDirectXTests(MediaFolder aMedia)
		{
			media = aMedia;
			player.EventCallback += delegate(TEventCallback e) { lock (events) events.Add(e); };
		}

		public void Dispose()
		{
			player.Dispose();
		}

		[Fact]
		public void AScreenGrabBecomesTheLessonsVideo()
		{
			Directory.CreateDirectory(SoundDevices.Folder);
			File.Copy(media.Tones("grabbed voice.wav", 22050, 1, 3000, 6000), Path.Combine(SoundDevices.Folder, "Microphone.wav"), true);
			player.SetPropertyString(TProperty.PropertyString_Filepath, media.Tones("before.wav", 22050, 1, 500, 9000));
			player.EventCall(TEventCall.EventCall_Load);
			MediaFolder.Until(() => player.iOpened);

			player.Grab();
			System.Threading.Thread.Sleep(1200);
			player.StopGrab();
			TAnnotation video = player.GetAnnotation(0);
			Assert.Equal(TAnnotationType.eAnnotationVideo, video.iType);
			Assert.Equal(TAVQTrackType.eTimeLineVideo, video.iAVQTrackType);
			Assert.NotNull(video.iForm);
			Assert.NotEmpty(Directory.GetFiles(video.iFilename + ".frames", "*.png"));
			MediaFolder.Until(() => player.GraphData().iData != null && player.GraphData().iData.Length > 50);
		}

		[Fact]
		public void TheDvdIsControlledThroughTheNavigator()
		{
			player.EventCall(TEventCall.eDvdStartPlayer);
			player.EventCall(TEventCall.eDvdPlay);
			player.EventCall(TEventCall.eDvdNextChapter);
			player.EventCall(TEventCall.eDvdPause);
			DVDPlayerNET.CDvd dvd = null;
			foreach (Form form in Application.OpenForms)
			{
				dvd = form as DVDPlayerNET.CDvd ?? dvd;
			}
			Assert.Equal("Paused", dvd.State);
			Assert.Equal(2, dvd.Chapter);
			Assert.Equal(new[] { TEventCallback.eDVDOpen, TEventCallback.eDVDPause }, events.ToArray());
			player.EventCall(TEventCall.eDvdStop);
			dvd.Close();
		}
	}
}

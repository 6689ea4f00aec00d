using System.Threading;
using NCommon;
using NTimeline;
using NXmlParser;
using Xunit;

public static class TestLessons
{
	/// <summary>Reads a lesson package as the player does (035 into a timeline).</summary>
	public static CTimeline ReadLesson(string lesson)
	{
		var timeline = new CTimeline(null);
		var parser = new CXmlParser(delegate(TError e, TEventCall c) { }, timeline);
		var loaded = new ManualResetEvent(false);
		long error = 0;
		parser.GetPropertyString += delegate(TProperty p) { return lesson; };
		parser.GetPropertyInt += delegate(TProperty p) { return 0; };
		parser.SetPropertyString += delegate(TProperty p, string v) { };
		parser.EventCallback += delegate(TEventCallback c) { };
		parser.SetPropertyInt += delegate(TProperty p, long v) { if (p == TProperty.TPropIntErrorCode) { error = v; loaded.Set(); } };
		parser.ReEventCall += delegate(TEventCall c) { loaded.Set(); return TError.TNone; };
		parser.SetEventCall(TEventCall.EventCall_Load);
		parser.EventCall();
		Assert.True(loaded.WaitOne(20000));
		Assert.Equal(0, error);
		return timeline;
	}
}

/*
 * Holds one job queued for the streamer worker thread, plus an optional event the worker sets once
 * that job finishes.
 */
using System.Threading;
using RequestKinds;
using Streamer;

namespace StreamRequests
{
	internal class StreamCommandRequest
	{
		public RequestKind Source;

		public int StreamerIndex;

		public string StreamerName;

		public AutoResetEvent CompletionEvent;

		public Commands Command;

		public StreamerProperties Properties;

		public StreamCommandRequest()
		{
			CompletionEvent = null;
		}
	}
}

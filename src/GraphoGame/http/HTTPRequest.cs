/*
 * Wraps one HttpClient call: Send marks the request Running and runs it inline or on a task, and
 * Run stores the status and body, or the exception thrown, before setting State to Finished.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace GraphoGame.http
{
	public enum HTTPRequestState
	{
		Waiting, Running, Finished
	}

	public class HTTPResponse
	{
		public int    status;
		public byte[] bytes;
	}

	/// <summary>
	/// One HTTP request; Send runs it on a background task or, when not asked to, on the calling thread.
	/// Afterwards State is Finished and either exception or response is set.
	/// </summary>
	public class HTTPRequest
	{
		/// <summary>
		/// The shared client never times out on its own; each Run's cancellation source limits both
		/// the send and the reading of the body.
		/// </summary>
		private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		public volatile HTTPRequestState State;
		public Exception    exception;
		public HTTPResponse response;
		private readonly string method, url;
		private readonly byte[] data;

		public HTTPRequest(string method, string url, byte[] data, string name) {
			this.method = method;
			this.url    = url;
			this.data   = data;
		}

		public void Send(float timeOutSeconds, bool inBackground) {
			State = HTTPRequestState.Running;
			if (inBackground) {
				Task.Run(() => Run(timeOutSeconds));
			} else {
				Run(timeOutSeconds);
			}
		}

		private void Run(float timeOutSeconds) {
			try {
				using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(timeOutSeconds)))
				using (var message = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), url)) {
					if (data != null) {
						message.Content = new ByteArrayContent(data);
					}
					using (var answer = client.Send(message, timeout.Token)) {
						// A non-success status does not throw; it is kept in status for the caller
						// to check.
						response = new HTTPResponse { status = (int)answer.StatusCode, bytes = answer.Content.ReadAsByteArrayAsync(timeout.Token).Result };
					}
				}
			} catch (Exception e) {
				exception = e;
			}
			// This is set last, after response or exception, so a thread that sees Finished
			// through the volatile field also sees the result.
			State = HTTPRequestState.Finished;
		}
	}
}

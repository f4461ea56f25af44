// Stand-in for UnityEngine.Networking.UnityWebRequest and UnityEngine.WWWForm (Unity engine): a real HTTP request; the URL's host may be mapped (StandIn.hostMap).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	// Fields sent url-encoded, as Unity does when a form holds no binary data.
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}

		public byte[] data
		{
			get
			{
				var sb = new StringBuilder();
				foreach (var f in fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public byte[] data { get; internal set; }
		public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError }

		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		byte[] body;
		string contentType;
		Task<HttpResponseMessage> task;
		CancellationTokenSource cts;
		UnityWebRequestAsyncOperation op;

		public string url { get; set; }
		public string method { get; set; }
		public bool chunkedTransfer { get; set; }
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public Result result { get; private set; } = Result.InProgress;
		public bool isNetworkError { get { return result == Result.ConnectionError; } }
		[Obsolete("UnityWebRequest.isError has been renamed to isNetworkError for clarity.")]
		public bool isError { get { return isNetworkError; } }

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			return new UnityWebRequest { url = uri, method = "POST", body = formData.data, contentType = formData.headers["Content-Type"] };
		}

		[Obsolete("Use SendWebRequest.")]
		public AsyncOperation Send() { return SendWebRequest(); }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			op = new UnityWebRequestAsyncOperation { webRequest = this };
			cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 100));   // 0: HttpClient's usual 100 s
			var msg = new HttpRequestMessage(new HttpMethod(method ?? "GET"), StandIn.MapUrl(url));
			if (body != null)
			{
				msg.Content = new ByteArrayContent(body);
				msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
			}
			var token = cts.Token;
			task = Task.Run(() => client.SendAsync(msg, token));
			// The frame loop runs faster than real time, so the answer is awaited at the end of this frame:
			// to the game the network takes no time, and runs stay deterministic.
			StandIn.pendingOps.Add(() => { try { task.Wait(); } catch (AggregateException) { } Poll(); return true; });
			return op;
		}

		// On the main thread (the frame loop's end, or when isDone is read): finishes a request whose answer is in.
		void Poll()
		{
			if (task == null || !task.IsCompleted || op.isDone) return;
			if (task.IsFaulted || task.IsCanceled)
			{
				result = Result.ConnectionError;
				error = task.IsCanceled ? (disposed ? "Request aborted" : "Request timeout") : "Cannot connect to destination host";
			}
			else
			{
				var resp = task.Result;
				responseCode = (long)resp.StatusCode;
				try { downloadHandler.data = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult(); }
				catch (Exception) { result = Result.ConnectionError; error = "Cannot connect to destination host"; }
				if (result == Result.InProgress)
				{
					if (responseCode >= 400) { result = Result.ProtocolError; error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase; }
					else result = Result.Success;
				}
			}
			op.Complete();
		}

		bool disposed;
		public void Dispose()
		{
			disposed = true;
			if (cts != null && !task.IsCompleted) cts.Cancel();
		}
	}
}

// Stand-in for the Unity engine: UnityWebRequest; there is no network here, so every request ends, a frame after it is sent, with a connection error.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbHEAD = "HEAD";
		public const string kHttpVerbPOST = "POST";
		public const string kHttpVerbPUT = "PUT";
		public const string kHttpVerbCREATE = "CREATE";
		public const string kHttpVerbDELETE = "DELETE";

		public enum Result
		{
			InProgress = 0,
			Success = 1,
			ConnectionError = 2,
			ProtocolError = 3,
			DataProcessingError = 4
		}

		private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private UnityWebRequestAsyncOperation operation;
		private bool aborted;

		public UnityWebRequest()
		{
			method = kHttpVerbGET;
		}

		public UnityWebRequest(string url) : this()
		{
			this.url = url;
		}

		public UnityWebRequest(Uri uri) : this(uri == null ? null : uri.ToString())
		{
		}

		public UnityWebRequest(string url, string method) : this(url)
		{
			this.method = method;
		}

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
		{
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		/// <summary>
		/// These setters accept new values even after SendWebRequest, whereas Unity throws
		/// InvalidOperationException once the request can no longer be modified.
		/// </summary>
		public string url { get; set; }
		public Uri uri { get { return new Uri(url); } set { url = value == null ? null : value.ToString(); } }
		public string method { get; set; }
		public int timeout { get; set; }
		public int redirectLimit { get; set; } = 32;
		public bool chunkedTransfer { get; set; }
		public bool useHttpContinue { get; set; } = true;
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public CertificateHandler certificateHandler { get; set; }
		public bool disposeDownloadHandlerOnDispose { get; set; } = true;
		public bool disposeUploadHandlerOnDispose { get; set; } = true;
		public bool disposeCertificateHandlerOnDispose { get; set; } = true;

		public Result result { get; private set; }
		public string error { get; private set; }
		public long responseCode { get; private set; }
		public bool isDone { get; private set; }
		public bool isModifiable { get { return operation == null; } }
		public bool isNetworkError { get { return result == Result.ConnectionError; } }
		public bool isHttpError { get { return result == Result.ProtocolError; } }
		public float downloadProgress { get { return isDone ? 1f : (operation == null ? -1f : 0f); } }
		public float uploadProgress { get { return isDone ? 1f : (operation == null ? -1f : 0f); } }
		public ulong downloadedBytes { get { return 0; } }
		public ulong uploadedBytes { get { return 0; } }

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		}

		public static UnityWebRequest Get(Uri uri)
		{
			return Get(uri.ToString());
		}

		public static UnityWebRequest Delete(string uri)
		{
			return new UnityWebRequest(uri, kHttpVerbDELETE);
		}

		public static UnityWebRequest Head(string uri)
		{
			return new UnityWebRequest(uri, kHttpVerbHEAD);
		}

		public static UnityWebRequest Put(string uri, byte[] bodyData)
		{
			return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
		}

		public static UnityWebRequest Put(string uri, string bodyData)
		{
			return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
		}

		public static UnityWebRequest Post(string uri, string postData)
		{
			// postData is sent as raw UTF-8 here, while Unity URL-encodes this string first.
			UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")));
			r.uploadHandler.contentType = "application/x-www-form-urlencoded";
			return r;
		}

		public static UnityWebRequest Post(string uri, string postData, string contentType)
		{
			UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")));
			r.uploadHandler.contentType = contentType;
			return r;
		}

		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s ?? "");
		}

		public static string UnEscapeURL(string s)
		{
			return Uri.UnescapeDataString(s ?? "");
		}

		public void SetRequestHeader(string name, string value)
		{
			// A null name throws ArgumentNullException from the dictionary and an empty name is
			// stored, where Unity rejects both with ArgumentException.
			requestHeaders[name] = value;
		}

		public string GetRequestHeader(string name)
		{
			string v;
			return requestHeaders.TryGetValue(name, out v) ? v : null;
		}

		/// <summary>No response ever arrives, so there are no response headers.</summary>
		public string GetResponseHeader(string name)
		{
			return null;
		}

		public Dictionary<string, string> GetResponseHeaders()
		{
			return null;
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (operation != null)
			{
				throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again.");
			}
			operation = new UnityWebRequestAsyncOperation(this);
			result = Result.InProgress;
			operation.finish = Finish;
			operation.Schedule();
			return operation;
		}

		[Obsolete("Use SendWebRequest.")]
		public UnityWebRequestAsyncOperation Send()
		{
			return SendWebRequest();
		}

		private void Finish()
		{
			if (isDone)
			{
				return;
			}
			// Every sent request ends here as a ConnectionError with response code 0, while Unity
			// really sends it.
			result = Result.ConnectionError;
			error = aborted ? "Request aborted" : "Cannot resolve destination host";
			responseCode = 0;
			isDone = true;
			if (downloadHandler != null)
			{
				downloadHandler.FailWith(error);
			}
		}

		public void Abort()
		{
			aborted = true;
			if (operation != null)
			{
				Finish();
			}
		}

		/// <summary>
		/// The certificate handler is never disposed here, unlike Unity, which also disposes it
		/// when disposeCertificateHandlerOnDispose is set.
		/// </summary>
		public void Dispose()
		{
			if (disposeDownloadHandlerOnDispose && downloadHandler != null)
			{
				downloadHandler.Dispose();
			}
			if (disposeUploadHandlerOnDispose && uploadHandler != null)
			{
				uploadHandler.Dispose();
			}
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest request)
		{
			webRequest = request;
		}

		public UnityWebRequest webRequest { get; internal set; }
	}

	public class CertificateHandler : IDisposable
	{
		protected virtual bool ValidateCertificate(byte[] certificateData)
		{
			return false;
		}

		public void Dispose()
		{
		}
	}

	public class DownloadHandler : IDisposable
	{
		private string failure;

		public bool isDone { get; private set; }
		public string error { get { return failure; } }

		/// <summary>Nothing is ever downloaded: the received bytes stay empty.</summary>
		public byte[] data { get { return GetData(); } }
		public string text { get { return GetText(); } }

		protected virtual byte[] GetData()
		{
			return new byte[0];
		}

		protected virtual string GetText()
		{
			byte[] bytes = GetData();
			return bytes == null ? null : Encoding.UTF8.GetString(bytes);
		}

		internal void FailWith(string message)
		{
			failure = message;
			isDone = true;
		}

		public virtual void Dispose()
		{
		}
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public static string GetContent(UnityWebRequest www)
		{
			return www.downloadHandler == null ? null : www.downloadHandler.text;
		}
	}

	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		public DownloadHandlerTexture()
		{
		}

		/// <summary>
		/// The readable flag is ignored here, while Unity uses it to decide whether scripts can
		/// read the texture.
		/// </summary>
		public DownloadHandlerTexture(bool readable)
		{
		}

		/// <summary>The downloaded bytes decoded as an image; null when none arrived or they are not one.</summary>
		public Texture2D texture
		{
			get
			{
				byte[] bytes = data;
				Texture2D tex = new Texture2D(2, 2);
				return bytes != null && bytes.Length > 0 && tex.LoadImage(bytes) ? tex : null;
			}
		}

		public static Texture2D GetContent(UnityWebRequest www)
		{
			DownloadHandlerTexture handler = www.downloadHandler as DownloadHandlerTexture;
			return handler == null ? null : handler.texture;
		}
	}

	public sealed class DownloadHandlerFile : DownloadHandler
	{
		public DownloadHandlerFile(string path)
		{
			this.path = path;
		}

		public string path { get; }
		public bool removeFileOnAbort { get; set; }
	}

	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri)
		{
			return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
		}

		public static UnityWebRequest GetTexture(string uri, bool nonReadable)
		{
			return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
		}
	}

	public class UploadHandler : IDisposable
	{
		protected byte[] payload;

		public byte[] data { get { return payload; } }
		public string contentType { get; set; }
		public float progress { get { return 0f; } }

		public virtual void Dispose()
		{
		}
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			payload = data;
		}
	}
}

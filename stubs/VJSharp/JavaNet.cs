// Stands in for the Visual J# runtime (vjslib): java.net URL connections, over System.Net.WebRequest.
using System;
using System.IO;
using System.Net;
using java.io;

namespace java.net
{
	public class URL
	{
		private readonly Uri uri;
		public URL(string spec) { uri = new Uri(spec); }
		public virtual URLConnection openConnection()
		{
			WebRequest r = WebRequest.Create(uri);
			if (r is HttpWebRequest h) h.ServicePoint.Expect100Continue = false; // Java sends no Expect header
			return new HttpURLConnection(r);
		}
	}

	public abstract class URLConnection
	{
		internal readonly WebRequest req;
		internal WebResponse resp;
		private MemoryStream body;
		private bool doOutput, doInput = true;

		internal URLConnection(WebRequest req) { this.req = req; }

		public virtual void setRequestProperty(string key, string value)
		{
			if (string.Equals(key, "Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = value;
			else req.Headers[key] = value;
		}

		/// <summary>
		/// Java's connect timeout covers only opening the connection; this stub sets
		/// WebRequest.Timeout instead, which in .NET also limits the wait for the request stream
		/// and the response.
		/// </summary>
		public virtual void setConnectTimeout(int ms) => req.Timeout = ms;

		public virtual void setReadTimeout(int ms) { if (req is HttpWebRequest h) h.ReadWriteTimeout = ms; }

		public virtual void setDoOutput(bool b) => doOutput = b;

		public virtual void setDoInput(bool b) => doInput = b;

		// As in Java, the body is buffered and sent when the response is asked for.
		public virtual OutputStream getOutputStream()
		{
			if (!doOutput) throw new ProtocolViolationException("doOutput=false");
			return new OutputStream(body ??= new MemoryStream());
		}

		public virtual InputStream getInputStream()
		{
			if (!doInput) throw new ProtocolViolationException("doInput=false");
			if (resp == null)
			{
				if (body != null)
				{
					byte[] b = body.ToArray();
					req.ContentLength = b.Length;
					using (Stream o = req.GetRequestStream()) o.Write(b, 0, b.Length);
				}
				resp = req.GetResponse();
			}
			return new InputStream(resp.GetResponseStream());
		}
	}

	public class HttpURLConnection : URLConnection
	{
		internal HttpURLConnection(WebRequest req) : base(req) { }

		public virtual void setRequestMethod(string method) => req.Method = method;

		public virtual void disconnect() => resp?.Close();
	}
}

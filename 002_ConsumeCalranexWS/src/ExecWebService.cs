/*
 * Sends an XML request to a web service by HTTP POST with Basic authentication and returns the
 * response body as text. The URL, Usuario and Password setters store the endpoint and credentials
 * that Consume reads. Consume builds the Authorization header, sets the SOAP headers and timeouts,
 * has sendRequest write the body and readResponse collect the reply, then disconnects. Archivo
 * reads a whole file and passes its contents to Consume. Bitacora appends a timestamped line to a
 * daily log file and is called throughout Consume.
 */
using System;
using System.IO;
using System.Net;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.io;
using java.lang;
using java.net;
using java.util;
using Path = System.IO.Path;

namespace ConsumeCalranex_WS;

/// <summary>
/// Holds the credentials and endpoint set through the URL, Usuario and Password properties;
/// Consume posts one request per call and opens a new connection each time.
/// </summary>
public class ExecWebService
{
	private string sUsuario;

	private string sPassword;

	private string sURL;

	[JavaFlags(0)]
	public bool bNuevo;

	[JavaThrownExceptions("1;java/io/IOException;")]
	public virtual string Consume(string xml)
	{
		string text = "";
		// sURL has no default, so URL must be set first or the URL constructor throws.
		URL uRL = new URL(sURL);
		Properties properties = new Properties();
		properties.setProperty("cco_user", sUsuario);
		properties.setProperty("cco_password", sPassword);
		Bitacora(new StringBuffer().append("URL : ").append(sURL).ToString());
		Bitacora(new StringBuffer().append("Usuario : ").append(sUsuario).ToString());
		// Only a fixed mask is logged here, never the password value.
		Bitacora(new StringBuffer().append("Password : ").append("****").ToString());
		string message = "";
		// The credentials are read back from the Properties and joined, so user "u" and password
		// "p" give "u:p". That string is Base64-encoded with no line breaks and prefixed with
		// "Basic ".
		string text2 = properties.getProperty("cco_user") + ":" + properties.getProperty("cco_password");
		string text3 = new StringBuffer().append("Basic ").append(global::ConsumeCalranex_WS.Base64.encodeToString(StringImpl.getBytes(text2), lineSep: false)).ToString();
		HttpURLConnection httpURLConnection = (HttpURLConnection)uRL.openConnection();
		httpURLConnection.setRequestMethod("POST");
		((URLConnection)httpURLConnection).setRequestProperty("Authorization", text3);
		((URLConnection)httpURLConnection).setRequestProperty("SOAPAction", "urn:PegaRULES:SOAP:DRDServicePackage:Services#GetDisposition");
		((URLConnection)httpURLConnection).setConnectTimeout(35000);
		((URLConnection)httpURLConnection).setReadTimeout(35000);
		((URLConnection)httpURLConnection).setDoOutput(true);
		((URLConnection)httpURLConnection).setDoInput(true);
		((URLConnection)httpURLConnection).setRequestProperty("Content-Type", "text/xml; charset=UTF-8");
		message = xml;
		// Every request property above must be set before this call, because opening the output
		// stream connects, and a Java URLConnection rejects header changes after it has connected.
		sendRequest(message, httpURLConnection);
		// There is no try/finally, so an IOException from sending or reading propagates out of
		// Consume and skips the response log and disconnect.
		text = readResponse(httpURLConnection);
		Bitacora("XML Response");
		Bitacora(text);
		httpURLConnection.disconnect();
		return text;
	}

	[JavaThrownExceptions("1;java/io/IOException;")]
	private static void sendRequest(string message, HttpURLConnection connection)
	{
		// The message is encoded as UTF-8 to match the declared charset.
		DataOutputStream dataOutputStream = new DataOutputStream(((URLConnection)connection).getOutputStream());
		((DataOutput)dataOutputStream).write(StringImpl.getBytes(message, "UTF-8"));
		((OutputStream)dataOutputStream).flush();
		((FilterOutputStream)dataOutputStream).close();
	}

	[JavaThrownExceptions("1;java/io/IOException;")]
	private static string readResponse(HttpURLConnection connection)
	{
		// InputStreamReader is given no charset here, so the reply is decoded with the platform
		// default.
		BufferedReader bufferedReader = new BufferedReader(new InputStreamReader(((URLConnection)connection).getInputStream()));
		StringBuffer stringBuffer = new StringBuffer();
		for (string text = bufferedReader.readLine(); text != null; text = bufferedReader.readLine())
		{
			// Each line gets "\n", so CRLF line endings become LF and a non-empty result always
			// ends with a newline. An empty body gives "".
			stringBuffer.append(new StringBuffer().append(text).append("\n").ToString());
		}
		((Reader)bufferedReader).close();
		return stringBuffer.ToString();
	}

	public virtual void Bitacora(string sMensaje)
	{
		// Builds a path like c:\TMP\Bitacora\FH_CALRANEX\DGI_Lectora\2024\05\20240517.txt, one
		// file per day.
		string text = new StringBuffer().append("c:").append(Path.DirectorySeparatorChar).append("TMP").append(Path.DirectorySeparatorChar).append("Bitacora").append(Path.DirectorySeparatorChar).append("FH_CALRANEX").append(Path.DirectorySeparatorChar)
			.append("DGI_Lectora")
			.append(Path.DirectorySeparatorChar)
			.append(DateTime.Now.ToString("yyyy"))
			.append(Path.DirectorySeparatorChar)
			.append(DateTime.Now.ToString("MM"))
			.append(Path.DirectorySeparatorChar)
			.append(DateTime.Now.ToString("yyyyMMdd"))
			.append(".txt")
			.ToString();
		// Directory.CreateDirectory also creates any missing parent folders, so the year and month
		// folders appear on first use.
		if (!Directory.Exists(Path.GetDirectoryName(text)))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(text));
		}
		// Opening with append: true keeps earlier entries, and the file is opened and closed for
		// each message.
		StreamWriter streamWriter = new StreamWriter(text, append: true);
		// Each entry looks like "14:03:09| XML Response", showing only the time because the file
		// name already holds the date.
		streamWriter.WriteLine(new StringBuffer().append(DateTime.Now.ToString("HH:mm:ss")).append("| ").append(sMensaje)
			.ToString());
		streamWriter.Close();
		((IDisposable)streamWriter).Dispose();
		streamWriter = null;
	}

	public ExecWebService()
	{
		// With no setter called, the credentials stay empty and the header encodes just ":".
		sUsuario = "";
		sPassword = "";
		bNuevo = false;
	}

	public virtual string Usuario
	{
		set { sUsuario = value; }
	}

	public virtual string Password
	{
		set { sPassword = value; }
	}

	public virtual void set_NuevaInstancia(bool Nuevo)
	{
		bNuevo = Nuevo;
	}

	public virtual string URL
	{
		set { sURL = value; }
	}

	[JavaThrownExceptions("1;java/io/IOException;")]
	public virtual string Archivo(string sArchivo)
	{
		// The whole file becomes the request body unchanged, and a missing file throws before any
		// connection is made.
		return Consume(File.ReadAllText(sArchivo));
	}

	[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
	[JavaFlags(4227077)]
	public virtual object MemberwiseClone()
	{
		ObjectImpl.clone(this);
		return base.MemberwiseClone();
	}

	[JavaFlags(4227073)]
	public override string ToString()
	{
		return ObjectImpl.jloToString(this);
	}
}

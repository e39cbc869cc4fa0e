// Stands in for the Visual J# runtime (vjslib): the java.io streams and readers, over System.IO.
using System.IO;
using System.Text;

namespace java.io
{
	public class OutputStream
	{
		internal readonly Stream s;
		internal OutputStream(Stream s) { this.s = s; }
		public virtual void flush() => s.Flush();
		public virtual void close() => s.Close();
	}

	public class FilterOutputStream : OutputStream
	{
		/// <summary>
		/// Writes go straight to the wrapped stream's System.IO stream, skipping the wrapped
		/// object's own methods, which Java's FilterOutputStream would call.
		/// </summary>
		public FilterOutputStream(OutputStream o) : base(o.s) { }
	}

	public interface DataOutput
	{
		void write(sbyte[] b);
	}

	public class DataOutputStream : FilterOutputStream, DataOutput
	{
		public DataOutputStream(OutputStream o) : base(o) { }

		public virtual void write(sbyte[] b) => s.Write((byte[])(System.Array)b, 0, b.Length);
	}

	public class InputStream
	{
		internal readonly Stream s;
		internal InputStream(Stream s) { this.s = s; }
	}

	public abstract class Reader
	{
		internal TextReader r;
		public virtual void close() => r.Close();
	}

	public class InputStreamReader : Reader
	{
		public InputStreamReader(InputStream i) { r = new StreamReader(i.s, Encoding.Default); }
	}

	public class BufferedReader : Reader
	{
		public BufferedReader(Reader rd) { r = rd.r; }
		public virtual string readLine() => r.ReadLine();
	}
}

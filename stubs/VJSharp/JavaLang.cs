// Stands in for the Visual J# runtime (vjslib): java.lang.StringBuffer.
using System.Text;

namespace java.lang
{
	public class StringBuffer
	{
		private readonly StringBuilder sb = new StringBuilder();

		public StringBuffer append(string s) { sb.Append(s ?? "null"); return this; }

		public StringBuffer append(char c) { sb.Append(c); return this; }

		public override string ToString() => sb.ToString();
	}
}

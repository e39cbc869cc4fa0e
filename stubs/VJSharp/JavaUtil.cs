// Stands in for the Visual J# runtime (vjslib): java.util.Properties.
using System.Collections.Generic;

namespace java.util
{
	public class Properties
	{
		private readonly Dictionary<string, string> valores = new Dictionary<string, string>();

		public void setProperty(string key, string value) => valores[key] = value;

		public string getProperty(string key) => valores.TryGetValue(key, out string v) ? v : null;
	}
}

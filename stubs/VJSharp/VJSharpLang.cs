// Stands in for the Visual J# runtime (vjslib): java.lang.Object and java.lang.String helpers.
using System;
using System.Reflection;
using System.Text;

namespace com.ms.vjsharp.lang
{
	public static class ObjectImpl
	{
		/// <summary>
		/// Copies any object, without Java's check that the class implements Cloneable.
		/// </summary>
		public static object clone(object o) =>
			typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);

		public static string jloToString(object o) => o.GetType().FullName + "@" + o.GetHashCode().ToString("x");
	}

	public static class StringImpl
	{
		public static sbyte[] getBytes(string s) => (sbyte[])(Array)Encoding.Default.GetBytes(s);

		public static sbyte[] getBytes(string s, string charset) => (sbyte[])(Array)Encoding.GetEncoding(charset).GetBytes(s);

		public static string createString(char[] c) => new string(c);
	}
}

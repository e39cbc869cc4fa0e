// Stands in for the Visual J# runtime (vjslib): the attributes the J# compiler puts on members.
using System;

namespace com.ms.vjsharp.cor
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class JavaFlagsAttribute : Attribute
	{
		public JavaFlagsAttribute(int flags) { Flags = flags; }
		public int Flags { get; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class JavaThrownExceptionsAttribute : Attribute
	{
		public JavaThrownExceptionsAttribute(string exceptions) { Exceptions = exceptions; }
		public string Exceptions { get; }
	}
}

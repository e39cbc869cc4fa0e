/*
 * Turns a signed byte array into Base64 text by handing it, with the line-separator flag, to
 * encodeToChar and building a string from the returned characters. The static arrays CA and IA are
 * shared by the whole class.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;

namespace ConsumeCalranex_WS;

public partial class Base64
{
	private static readonly char[] CA;

	private static readonly int[] IA;

	[JavaFlags(25)]
	public static string encodeToString(sbyte[] sArr, bool lineSep)
	{
		return StringImpl.createString(encodeToChar(sArr, lineSep));
	}

	public Base64()
	{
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

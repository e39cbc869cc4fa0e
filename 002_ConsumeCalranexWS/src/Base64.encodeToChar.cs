/*
 * Base64 tables and encoder: the static constructor fills CA with the 64 symbols and IA with each
 * symbol's index (-1 elsewhere), and encodeToChar packs every three bytes into four CA symbols.
 */
using com.ms.vjsharp.cor;

namespace ConsumeCalranex_WS;

public partial class Base64
{
	static Base64()
	{
		CA = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/".ToCharArray();
		IA = new int[256];
		for (int i = 0; i < IA.Length; i++)
		{
			IA[i] = -1;
		}
		for (int i = 0; i < CA.Length; i++)
		{
			IA[CA[i]] = i;
		}
		IA['='] = 0;
	}

	/// <summary>
	/// Standard Base64 with '=' padding; with lineSep true a "\r\n" follows every 76 chars.
	/// </summary>
	[JavaFlags(25)]
	public static char[] encodeToChar(sbyte[] sArr, bool lineSep)
	{
		int sLen = sArr != null ? sArr.Length : 0;
		// Exact output size: 58 bytes with lineSep give 20 groups of 4 chars plus one "\r\n", so
		// 82 chars.
		char[] dArr = new char[(sLen + 2) / 3 * 4 + (lineSep && sLen > 0 ? (sLen - 1) / 57 * 2 : 0)];
		for (int s = 0, d = 0; s < sLen; s += 3)
		{
			if (lineSep && s > 0 && s % 57 == 0)
			{
				dArr[d++] = '\r';
				dArr[d++] = '\n';
			}
			// The & 0xff stops sbyte sign extension; bytes past the end count as zero.
			int i = (sArr[s] & 0xff) << 16 | (s + 1 < sLen ? (sArr[s + 1] & 0xff) << 8 : 0) | (s + 2 < sLen ? sArr[s + 2] & 0xff : 0);
			dArr[d++] = CA[i >> 18 & 0x3f];
			dArr[d++] = CA[i >> 12 & 0x3f];
			dArr[d++] = s + 1 < sLen ? CA[i >> 6 & 0x3f] : '=';
			dArr[d++] = s + 2 < sLen ? CA[i & 0x3f] : '=';
		}
		return dArr;
	}
}

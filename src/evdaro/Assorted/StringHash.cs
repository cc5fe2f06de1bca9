/*
 * Computes a 32-bit FNV-1a hash over the string's UTF-16 chars, wrapping on overflow; null hashes
 * to 0.
 */
namespace evdaro.Assorted {
	internal sealed class StringHash {
		internal static uint GetFNV(string str)
		{
			uint  hash = 0;
			if ((str != null)) {
				int  number = -2128831035;
				hash = (uint)number;
				int  i = 0;
				while ((i < str.Length)) {
					hash = (str[i] ^ hash) * 16777619u;
					i++;
				}
			}

			return hash;
		}
	}
}

/*
 * Wraps SharpZipLib's BZip2 stream helpers to compress strings into bytes and to decompress bytes
 * back into bytes or a string, all in memory. Compress and the one-argument CompressToBytes encode
 * as UTF-8, and Decompress is the same as DecompressToBytes.
 */
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.BZip2;

namespace CompressUtility
{
	/// <summary>
	/// bzip2 packing of network and record payloads; text is UTF-8 unless an encoding is given.
	/// </summary>
	public static class EzBzip2
	{
		public static byte[] CompressToBytes(string text)
		{
			return CompressToBytes(text, Encoding.UTF8);
		}

		public static byte[] CompressToBytes(string text, Encoding encoding)
		{
			using (MemoryStream input = new MemoryStream(encoding.GetBytes(text)))
			using (MemoryStream output = new MemoryStream())
			{
				// false leaves the streams open so ToArray can read the output; 9 picks the
				// largest bzip2 block size.
				BZip2.Compress(input, output, false, 9);
				return output.ToArray();
			}
		}

		public static byte[] Compress(string text)
		{
			return CompressToBytes(text, Encoding.UTF8);
		}

		public static byte[] DecompressToBytes(byte[] data)
		{
			using (MemoryStream input = new MemoryStream(data))
			using (MemoryStream output = new MemoryStream())
			{
				BZip2.Decompress(input, output, false);
				return output.ToArray();
			}
		}

		public static byte[] Decompress(byte[] data)
		{
			return DecompressToBytes(data);
		}

		public static string DecompressToString(byte[] data, Encoding encoding)
		{
			// The encoding has to match the one used when compressing, or the text comes out
			// garbled.
			return encoding.GetString(DecompressToBytes(data));
		}
	}
}

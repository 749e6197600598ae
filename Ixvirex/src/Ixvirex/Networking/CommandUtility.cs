using System;
using System.Text;
using CompressUtility;

namespace Ixvirex.Networking
{
	public static class CommandUtility
	{
		/// <summary>
		/// The large replies (get_activity_info, get_garage_gun2_number, get_driver_all_info) carry
		/// their JSON bzip2-compressed, as base64 text.
		/// </summary>
		public static string Decompress(string value)
		{
			return EzBzip2.DecompressToString(Convert.FromBase64String(value), Encoding.UTF8);
		}
	}
}

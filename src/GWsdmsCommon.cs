using System;
using System.Text;

namespace Telvovio.WsDms.Common
{
	/// <summary>
	/// Helpers shared by the user stores
	/// </summary>
	public class GWsdmsCommon
	{
		//**************************************************************************************************************
		/// <summary>
		/// Encodes a password for storing: its UTF-8 bytes as Base64, so any text comes back whole
		/// through DencodePass, and "" stays "".
		/// </summary>
		public static string EncodePass(string Password)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(Password));
		}

		//**************************************************************************************************************
		public static string DencodePass(string EncodedPassword)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(EncodedPassword));
		}
	}
}

using System;
using System.Security.Cryptography;
using System.Text;

namespace blog2blog
{
	public class MD5Wrapper
	{
		// the lowercase hex MD5 of the string's UTF-8 bytes
		public static string MD5_string(string text)
		{
			byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
			return BitConverter.ToString(hash).Replace("-", "").ToLower();
		}
	}
}

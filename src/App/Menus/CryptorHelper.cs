/*
 * Encrypts or decrypts a string with the shared CryptorEngine, using a key taken from the string
 * table. The engine's static key is set just before each call and cleared afterwards.
 */
using System.Windows.Forms;
using System.Data.SqlClient;
using TorlevikApi;
using TorlevikCryptorEngine;
using System.Runtime.CompilerServices;
using TorlevikComponents;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace App.Menus
{
	internal static class CryptorHelper
	{
		internal static string cryptorKeyCache = null;
		internal static bool IsAvailable()
		{
			return true;
		}

		internal static string EncryptText(string text)
		{
			// SecurityKey is static engine state. The finally block empties it after success and
			// failure alike, and any exception makes the method return null.
			CryptorEngine.SecurityKey = StringTable.Lookup(729520);
			try
			{
				return CryptorEngine.Encrypt(text, false);
			}
			catch
			{
			}
			finally
			{
				CryptorEngine.SecurityKey = "";
			}

			return null;
		}

		internal static string DecryptText(string text)
		{
			CryptorEngine.SecurityKey = StringTable.Lookup(729520);
			try
			{
				return CryptorEngine.Decrypt(text, false);
			}
			catch
			{
			}
			finally
			{
				CryptorEngine.SecurityKey = "";
			}

			return null;
		}
	}
}

/*
 * Encrypts text with Rijndael into bytes and decrypts bytes back into text, with entry points that
 * take ASCII or Base64 strings and pass the work on with 256-bit key and block sizes. Keys and IVs
 * shorter than 32 bytes are zero-extended so they fit those sizes. The TRACE define keeps the
 * Trace call in the encrypt error path active.
 */
#define TRACE

using System;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;


namespace DigitalContent
{

    public static class PridelioCrypto
	{

		/// <summary>
		/// Any null or empty argument returns null; the key string becomes its ASCII bytes.
		/// </summary>
		static public byte[] EncryptRIJNDAEL(string text, string key, string iv, PaddingMode paddingMode, CipherMode cipherMode)
		{
			if (key == null || key == "" || iv == null || iv == "" || text == null || text == "")
				return null;

			return EncryptRIJNDAEL256(text, System.Text.Encoding.ASCII.GetBytes(key), iv, paddingMode, cipherMode, 256, 256);
		}

		static public byte[] EncryptRIJNDAEL256(string text, byte[] key, string iv, PaddingMode paddingMode, CipherMode cipherMode, int keySize, int blockSize)
		{
			// An empty key array passes this check and later becomes 32 zero bytes.
			if (key == null || iv == null || iv == "" || text == null || text == "" || keySize == 0 || blockSize == 0)
				return null;

			try
			{
				byte[] ivBytes = null;
				byte[] keyBytes = null;
				try
				{
					ivBytes = System.Text.Encoding.ASCII.GetBytes(iv);
					keyBytes = key;
				}
				catch (FormatException)
				{
					return null;
				}

				// Shorter keys are copied into a zeroed 32-byte array, e.g. a 20-byte key gets 12
				// zero bytes appended; longer keys stay as given.
				if (keyBytes.Length < 32)
				{
					byte[] newKeyBytes = new byte[32];
					keyBytes.CopyTo(newKeyBytes, 0);
					keyBytes = newKeyBytes;
				}

				// The IV is padded the same way, since a 256-bit block needs a 32-byte IV.
				if (ivBytes.Length < 32)
				{
					byte[] newIvBytes = new byte[32];
					ivBytes.CopyTo(newIvBytes, 0);
					ivBytes = newIvBytes;
				}
				
				Rijndael rijn = Rijndael.Create();
				rijn.Padding = paddingMode;
				rijn.Mode = cipherMode;
				rijn.KeySize = keySize;
				rijn.BlockSize = blockSize;
				rijn.Key = keyBytes;
				rijn.IV = ivBytes;

				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, rijn.CreateEncryptor(), CryptoStreamMode.Write);
				StreamWriter streamWriter = new StreamWriter(cryptoStream);
				// WriteLine appends a line terminator, so decrypted text ends with one.
				streamWriter.WriteLine(text);
				// Closing the writer also closes the CryptoStream, which writes the final padded
				// block; only then is the ciphertext complete.
				streamWriter.Close();
				streamWriter = null;
				cryptoStream.Close();
				cryptoStream = null;

				byte[] cipherBytes = memoryStream.ToArray();
				memoryStream.Close();
				memoryStream = null;
				return cipherBytes;
			}
			catch (CryptographicException ex)
			{
				// Only cryptographic errors are logged and turned into null; others reach the
				// caller.
				Trace.WriteLine("EncryptRIJNDAEL256 Error: " + ex.ToString());
				return null;
			}
		}

		static public string DecryptBase64RIJNDAEL256(string cipherText, string key, string iv, PaddingMode paddingMode, CipherMode cipherMode)
		{
			try
			{
				// Bad Base64 or a failed decryption yields an empty string rather than null.
				byte[] cipherBytes = System.Convert.FromBase64String(cipherText);
				byte[] ivBytes = System.Convert.FromBase64String(iv);
				byte[] keyBytes = System.Convert.FromBase64String(key);
				return DecryptRIJNDAEL(cipherBytes, keyBytes, ivBytes, paddingMode, cipherMode, 256, 256);
			}
			catch (Exception)
			{
				return "";
			}
		}

		/// <summary>
		/// There are no argument checks here, so null arrays or decryption errors throw to the
		/// caller.
		/// </summary>
		static public string DecryptRIJNDAEL(byte[] cipherBytes, byte[] keyBytes, byte[] ivBytes, PaddingMode paddingMode, CipherMode cipherMode, int keySize, int blockSize)
		{
			if (keyBytes.Length < 32)
			{
				byte[] newKeyBytes = new byte[32];
				keyBytes.CopyTo(newKeyBytes, 0);
				keyBytes = newKeyBytes;
			}

			if (ivBytes.Length < 32)
			{
				byte[] newIvBytes = new byte[32];
				ivBytes.CopyTo(newIvBytes, 0);
				ivBytes = newIvBytes;
			}

			Rijndael rijn = Rijndael.Create();
			rijn.Padding = paddingMode;
			rijn.Mode = cipherMode;
			rijn.KeySize = keySize;
			rijn.BlockSize = blockSize;
			rijn.Key = keyBytes;
			rijn.IV = ivBytes;

			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, rijn.CreateDecryptor(), CryptoStreamMode.Write);
			cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
			cryptoStream.Close();

			byte[] textBytes = memoryStream.ToArray();
			memoryStream.Close();
			// With PaddingMode.Zeros, padding bytes come back as null characters in the string.
			return System.Text.Encoding.ASCII.GetString(textBytes);
		}

	}

}

using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts the game's messages with AES-256 (CBC, PKCS7 padding). The key is derived once from
/// the game's passphrase with PBKDF2 (SHA-256); every message gets a fresh random IV, written in
/// front of the ciphertext. Text forms are base64 of IV + ciphertext.
/// </summary>
public static class SimpleEncryption
{
	private const string PASSPHRASE = "DORBETOR Slots / SlotsLobby message key";
	private const int KEY_ITERATIONS = 10000;
	private const int KEY_LENGTH = 32;
	private const int IV_LENGTH = 16;
	private static readonly byte[] SALT = Encoding.UTF8.GetBytes("SlotsLobby.SimpleEncryption");

	private static byte[] _key;

	private static byte[] Key
	{
		get
		{
			if (_key == null)
			{
				_key = Rfc2898DeriveBytes.Pbkdf2(PASSPHRASE, SALT, KEY_ITERATIONS, HashAlgorithmName.SHA256, KEY_LENGTH);
			}

			return _key;
		}
	}

	/// <summary>
	/// Encrypts the text's UTF-16 bytes; the result is base64 text that Decrypt(result, false)
	/// turns back into the same text.
	/// </summary>
	public static string Encrypt(string plainText)
	{
		byte[] plain = Encoding.Unicode.GetBytes(plainText ?? string.Empty);
		return Convert.ToBase64String(EncryptRaw(plain));
	}

	/// <summary>
	/// Decrypts base64 text made by Encrypt. utf8 says how the decrypted bytes hold the text: UTF-8
	/// when true, UTF-16 (as Encrypt writes) when false. Returns null when the text is not base64,
	/// is too short, or does not decrypt with the game's key.
	/// </summary>
	public static string Decrypt(string cipherText, bool utf8)
	{
		byte[] plain = DecryptBase64(cipherText);

		if (plain == null)
		{
			return null;
		}

		return utf8 ? Encoding.UTF8.GetString(plain) : Encoding.Unicode.GetString(plain);
	}

	/// <summary>
	/// Encrypts a message in the checksummed form that EncryptedMessage.DecryptMessageV2 reads: the
	/// UTF-8 bytes of the text's validating checksum (CONST_CHECKSUM_LENGTH characters) followed by
	/// the UTF-8 bytes of the text. Returns the raw bytes (IV + ciphertext); DecryptBytes takes
	/// them as base64 text.
	/// </summary>
	public static byte[] EncryptBytes(string plainText)
	{
		string text = plainText ?? string.Empty;
		byte[] plain = Encoding.UTF8.GetBytes(text.GetValidatingMessageHash() + text);
		return EncryptRaw(plain);
	}

	/// <summary>
	/// Decrypts base64 text of the bytes EncryptBytes made and returns the plain bytes, or null
	/// when the text is not base64, is too short, or does not decrypt with the game's key.
	/// </summary>
	public static byte[] DecryptBytes(string cipherText)
	{
		return DecryptBase64(cipherText);
	}

	private static byte[] EncryptRaw(byte[] plain)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = Key;
			aes.GenerateIV();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;

			using (MemoryStream ms = new MemoryStream())
			{
				ms.Write(aes.IV, 0, aes.IV.Length);

				using (ICryptoTransform encryptor = aes.CreateEncryptor())
				using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
				{
					cs.Write(plain, 0, plain.Length);
					cs.FlushFinalBlock();
				}

				return ms.ToArray();
			}
		}
	}

	private static byte[] DecryptBase64(string cipherText)
	{
		if (string.IsNullOrEmpty(cipherText))
		{
			return null;
		}

		try
		{
			byte[] data = Convert.FromBase64String(cipherText.Trim());

			// The IV and at least one cipher block must be there.
			if (data.Length < IV_LENGTH * 2)
			{
				FC.Debug.Log("SimpleEncryption: message too short to decrypt: " + data.Length + " bytes");
				return null;
			}

			using (Aes aes = Aes.Create())
			{
				aes.Key = Key;
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.PKCS7;

				byte[] iv = new byte[IV_LENGTH];
				Array.Copy(data, iv, IV_LENGTH);
				aes.IV = iv;

				using (ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					return decryptor.TransformFinalBlock(data, IV_LENGTH, data.Length - IV_LENGTH);
				}
			}
		}
		catch (Exception e)
		{
			FC.Debug.Log("SimpleEncryption: decrypt failed: " + e.GetType() + ", " + e.Message);
			return null;
		}
	}
}

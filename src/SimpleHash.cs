using System;
using System.Security.Cryptography;

/// <summary>
/// Checksums of data: SHA-256 of the bytes, as text or as a short fixed-length array.
/// </summary>
public static class SimpleHash
{
	/// <summary>Number of bytes HashConstantLength returns.</summary>
	private const int CONSTANT_LENGTH = 8;

	/// <summary>
	/// The SHA-256 of the bytes as base64 text (44 characters).
	/// </summary>
	public static string Hash(byte[] data)
	{
		using (SHA256 sha = SHA256.Create())
		{
			return Convert.ToBase64String(sha.ComputeHash(data ?? new byte[0]));
		}
	}

	/// <summary>
	/// The first CONSTANT_LENGTH (8) bytes of the SHA-256 of the bytes, so a checksum can take a
	/// fixed slot in a binary blob.
	/// </summary>
	public static byte[] HashConstantLength(byte[] data)
	{
		using (SHA256 sha = SHA256.Create())
		{
			byte[] full = sha.ComputeHash(data ?? new byte[0]);
			byte[] hash = new byte[CONSTANT_LENGTH];
			Array.Copy(full, hash, CONSTANT_LENGTH);
			return hash;
		}
	}
}

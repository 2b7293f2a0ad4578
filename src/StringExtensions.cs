using System;
using System.Text;

/// <summary>
/// Small helpers on strings (and on the bytes that hold them).
/// </summary>
public static class StringExtensions
{
	/// <summary>True for null and for the empty string.</summary>
	public static bool IsEmpty(this string s)
	{
		return string.IsNullOrEmpty(s);
	}

	/// <summary>True when the string has at least one character.</summary>
	public static bool IsNotEmpty(this string s)
	{
		return !string.IsNullOrEmpty(s);
	}

	/// <summary>
	/// The checksum that ValidatingMessage puts in front of a message's JSON: the hash of the text's
	/// UTF-16 bytes (as ValidatingMessage.GetHash hashes), cut to CONST_CHECKSUM_LENGTH characters.
	/// </summary>
	public static string GetValidatingMessageHash(this string s)
	{
		byte[] utf16data = Encoding.Unicode.GetBytes(s ?? string.Empty);
		return SimpleHash.Hash(utf16data).Substring(0, ValidatingMessage.CONST_CHECKSUM_LENGTH);
	}

	/// <summary>
	/// Decodes count bytes from index on as UTF-8. Throws when the range lies outside the array.
	/// </summary>
	public static string GetStringUtf8(this byte[] bytes, int index, int count)
	{
		return Encoding.UTF8.GetString(bytes, index, count);
	}

	/// <summary>
	/// Reads the enum value named by the string (or given as its number); false, with value left
	/// at default, when the string names none.
	/// </summary>
	public static bool TryParseEnum<T>(this string s, out T value) where T : struct
	{
		return Enum.TryParse<T>(s, out value);
	}

	/// <summary>
	/// The enum value named by the string (or given as its number); throws when it names none.
	/// </summary>
	public static T ParseEnum<T>(this string s) where T : struct
	{
		return (T)Enum.Parse(typeof(T), s);
	}
}

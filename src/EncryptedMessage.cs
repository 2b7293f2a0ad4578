/*
 * Wraps a ValidatingMessage in a JSON-then-encrypt round trip. The two instance methods call
 * SetHash first, so the hash property matches the current fields when JsonWriter serializes the
 * object, and then hand the JSON to SimpleEncryption. The static methods go the other way and log
 * and return null on any failure. DecryptMessage parses whatever text decrypts. DecryptMessageV2
 * expects the decrypted bytes to begin with a CONST_CHECKSUM_LENGTH checksum, which must equal the
 * hash of the JSON that follows before that JSON is parsed.
 */
using System;

public class EncryptedMessage : ValidatingMessage
{
    public string GetEncryptedMessage()
    {
        // SetHash must come before serialization, or the written hash would describe the fields as
        // they were at the last SetHash call.
        SetHash();
        var json = JsonFx.Json.JsonWriter.Serialize(this);
        return SimpleEncryption.Encrypt(json);
    }

    public byte[] GetEncryptedMessageBytes()
    {
        SetHash();
        var json = JsonFx.Json.JsonWriter.Serialize(this);
        return SimpleEncryption.EncryptBytes(json);
    }

    public static string StaticGetDecryptedMessage(string msg)
    {
        return SimpleEncryption.Decrypt(msg, false);
    }

    public static T DecryptMessage<T>(string msg, bool utf8 = false) where T : class
    {
        var json = SimpleEncryption.Decrypt(msg, utf8);

        // An empty or null result from Decrypt counts as a failed decrypt and is logged with the
        // raw input.
        if (!string.IsNullOrEmpty(json))
        {
            var parsed = HelperMethods.ParseJson<T>(json);

            if (parsed == null)
            {
                FC.Debug.Log("ValidatingMessage Decrypt: decrypt success but json parse failed");
                return null;
            }

            return parsed;
        }

        FC.Debug.Log("ValidatingMessage Decrypt: decrypt failed. " + msg);
        return null;
    }

    public static T DecryptMessageV2<T>(string msg, bool utf8 = false) where T : class
    {
        var outBytes = SimpleEncryption.DecryptBytes(msg);

        if (outBytes == null)
        {
            FC.Debug.Log($"DecryptMessageV2: decryption: {typeof (T)}, {msg}");
            return null;
        }

        string checkSum = null;

        try
        {
            // The first CONST_CHECKSUM_LENGTH bytes hold the checksum; any exception while reading
            // them is logged and ends with null.
            checkSum = outBytes.GetStringUtf8(0, CONST_CHECKSUM_LENGTH);
        } catch (Exception ex)
        {
            FC.Debug.Log($"DecryptMessageV2: failed getting checksum: {ex.GetType()}, {ex.Message}, {typeof(T)}, {msg}");
            return null;
        }

        if (checkSum.IsEmpty())
        {
            FC.Debug.Log($"DecryptMessageV2: failed getting checksum: {typeof(T)}, {msg}");
            return null;
        }

        string json = null;

        try
        {
            // Everything after the checksum prefix is the JSON body; for example, a 40-byte buffer
            // yields 28 bytes of JSON starting at offset 12.
            json = outBytes.GetStringUtf8(CONST_CHECKSUM_LENGTH, outBytes.Length - CONST_CHECKSUM_LENGTH);
        } catch (Exception ex)
        {
            FC.Debug.Log($"DecryptMessageV2: failed getting json: {ex.GetType()}, {ex.Message}, {typeof(T)}, {msg}");
            return null;
        }

        if (json.IsEmpty())
        {
            FC.Debug.Log($"DecryptMessageV2: failed getting json: {typeof(T)}, {msg}");
            return null;
        }

        // The checksum is recomputed from the JSON text itself, so a payload whose body does not
        // match its prefix is rejected before parsing.
        var expectedChecksum = json.GetValidatingMessageHash();

        if (checkSum != expectedChecksum)
        {
            FC.Debug.Log($"DecryptMessageV2: checksum doesnt match! cheater? {typeof(T)}, {json}");
            return null;
        }

        var parsed = HelperMethods.ParseJson<T>(json);

        if (parsed == null)
        {
            FC.Debug.Log($"DecryptMessageV2: decrypt success but json parse failed: {typeof(T)}, {json}");
            return null;
        }

        return parsed;
    }
}

using System.Text;

/// <summary>
/// Base for messages that carry a hash of their own content. Subclasses override GetHashMessage to
/// choose which fields count, rid is appended when it is non-zero, and the UTF-16 bytes of that
/// text go through SimpleHash. SetHash stores the result in hash. The instance ValidateMessage
/// recomputes the hash and compares it, and can also check rid.
/// </summary>
public class ValidatingMessage
{
    /// <summary>
    /// Length of the checksum prefix that DecryptMessageV2 reads before the JSON body.
    /// </summary>
    public const int CONST_CHECKSUM_LENGTH = 12;
    public string hash { get; set; }
    public int rid { get; set; }

    public virtual string GetHashMessage()
    {
        // The base returns an empty string, so without an override the hash covers only rid, or
        // nothing when rid is 0.
        return string.Empty;
    }

    private string GetHashMessageInternal()
    {
        string message = null;

        // With GetHashMessage "abc" and rid 7 the hashed text is "abc,7"; with rid 0 it is just
        // "abc".
        if (rid != 0)
        {
            message = $"{GetHashMessage()},{rid}";
        }
        else
        {
            message = GetHashMessage();
        }

        return message;
    }

    public string GetHash()
    {
        string message = GetHashMessageInternal();
        // Encoding.Unicode is UTF-16 little-endian, so the hash depends on these exact bytes and
        // not on a UTF-8 form of the same text.
        byte[] utf16data = Encoding.Unicode.GetBytes(message);
        return SimpleHash.Hash(utf16data);
    }

    public void SetHash()
    {
        hash = GetHash();
    }

    public static bool ValidateMessage(string json, string checksum)
    {
        var expectedChecksum = json.GetValidatingMessageHash();

        if (expectedChecksum != checksum)
        {
            FC.Debug.LogErrorFormat("ValidateMessage failed! static");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Passing 0 skips the rid check, so only the hash has to match.
    /// </summary>
    public bool ValidateMessage(int expectedRandomId = 0)
    {
        var hash = GetHash();

        var failedType = string.Empty;

        if (this.hash == hash)
        {
            if (expectedRandomId == 0)
            {
                return true;
            }

            if (expectedRandomId == rid)
            {
                return true;
            }

            failedType = "rid";
        }
        else
        {
            failedType = "hash";
        }

        // Reaching this point means the hash matched with a different rid ("rid") or the hash
        // itself differed ("hash"); the log records both values and the hashed text.
        FC.Debug.LogErrorFormat(
            "ValidateMessage failed: type({0}), kind({1}), clientGameVersion({2}), rid(us:{4} vs them:{3}), hash(us:{6} vs them:{5}), internalHash({7})",
            GetType().Name,
            failedType,
            AppVersion.CURRENT_VERSION,
            expectedRandomId,
            rid,
            this.hash,
            hash,
            GetHashMessageInternal());

        return false;
    }
}

// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredString (the toolkit is not part of this project).
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// A string kept in memory with each char XOR-ed with the chars of a crypto key (repeated). Each
    /// value keeps the key it was encrypted with; SetNewCryptoKey changes the key used for values made
    /// afterwards. A null string converts to a null ObscuredString and back.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        static string cryptoKey = "4441";

        string currentCryptoKey;
        char[] hiddenValue;

        ObscuredString(string value)
        {
            currentCryptoKey = cryptoKey;
            hiddenValue = Xor(value.ToCharArray(), currentCryptoKey);
        }

        public static void SetNewCryptoKey(string newKey)
        {
            // An empty key would leave the text in the clear, so it is refused.
            if (string.IsNullOrEmpty(newKey))
            {
                return;
            }
            cryptoKey = newKey;
        }

        static char[] Xor(char[] chars, string key)
        {
            char[] result = new char[chars.Length];
            for (int i = 0; i < chars.Length; i++)
            {
                result[i] = (char)(chars[i] ^ key[i % key.Length]);
            }
            return result;
        }

        string GetDecrypted()
        {
            return new string(Xor(hiddenValue, currentCryptoKey));
        }

        public static implicit operator ObscuredString(string value)
        {
            return value == null ? null : new ObscuredString(value);
        }

        public static implicit operator string(ObscuredString value)
        {
            return ReferenceEquals(value, null) ? null : value.GetDecrypted();
        }

        public static bool operator ==(ObscuredString a, ObscuredString b)
        {
            return (string)a == (string)b;
        }

        public static bool operator !=(ObscuredString a, ObscuredString b)
        {
            return !(a == b);
        }

        public bool Equals(ObscuredString other)
        {
            return !ReferenceEquals(other, null) && GetDecrypted() == other.GetDecrypted();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ObscuredString);
        }

        public override int GetHashCode()
        {
            return GetDecrypted().GetHashCode();
        }

        public override string ToString()
        {
            return GetDecrypted();
        }
    }
}

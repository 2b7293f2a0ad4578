// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredLong (the toolkit is not part of this project).
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// A long kept in memory XOR-ed with a crypto key. Each value keeps the key it was encrypted with;
    /// SetNewCryptoKey changes the key used for values made afterwards.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredLong : IEquatable<ObscuredLong>
    {
        static long cryptoKey = 444442L;

        long currentCryptoKey;
        long hiddenValue;

        ObscuredLong(long value)
        {
            currentCryptoKey = cryptoKey;
            hiddenValue = value ^ currentCryptoKey;
        }

        public static void SetNewCryptoKey(long newKey)
        {
            cryptoKey = newKey;
        }

        long GetDecrypted()
        {
            return hiddenValue ^ currentCryptoKey;
        }

        public static implicit operator ObscuredLong(long value)
        {
            return new ObscuredLong(value);
        }

        public static implicit operator long(ObscuredLong value)
        {
            return value.GetDecrypted();
        }

        public static ObscuredLong operator ++(ObscuredLong input)
        {
            return new ObscuredLong(input.GetDecrypted() + 1);
        }

        public static ObscuredLong operator --(ObscuredLong input)
        {
            return new ObscuredLong(input.GetDecrypted() - 1);
        }

        public bool Equals(ObscuredLong other)
        {
            return GetDecrypted() == other.GetDecrypted();
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredLong other && Equals(other);
        }

        public override int GetHashCode()
        {
            return GetDecrypted().GetHashCode();
        }

        public override string ToString()
        {
            return GetDecrypted().ToString();
        }

        public string ToString(string format)
        {
            return GetDecrypted().ToString(format);
        }
    }
}

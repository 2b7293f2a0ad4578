// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredULong (the toolkit is not part of this project).
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// A ulong kept in memory XOR-ed with a crypto key. Each value keeps the key it was encrypted
    /// with; SetNewCryptoKey changes the key used for values made afterwards.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredULong : IEquatable<ObscuredULong>
    {
        static ulong cryptoKey = 444443UL;

        ulong currentCryptoKey;
        ulong hiddenValue;

        ObscuredULong(ulong value)
        {
            currentCryptoKey = cryptoKey;
            hiddenValue = value ^ currentCryptoKey;
        }

        public static void SetNewCryptoKey(ulong newKey)
        {
            cryptoKey = newKey;
        }

        ulong GetDecrypted()
        {
            return hiddenValue ^ currentCryptoKey;
        }

        public static implicit operator ObscuredULong(ulong value)
        {
            return new ObscuredULong(value);
        }

        public static implicit operator ulong(ObscuredULong value)
        {
            return value.GetDecrypted();
        }

        public static ObscuredULong operator ++(ObscuredULong input)
        {
            return new ObscuredULong(input.GetDecrypted() + 1);
        }

        public static ObscuredULong operator --(ObscuredULong input)
        {
            return new ObscuredULong(input.GetDecrypted() - 1);
        }

        public bool Equals(ObscuredULong other)
        {
            return GetDecrypted() == other.GetDecrypted();
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredULong other && Equals(other);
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

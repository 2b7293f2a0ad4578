// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt (the toolkit is not part of this project).
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// An int kept in memory XOR-ed with a crypto key. Each value keeps the key it was encrypted with;
    /// SetNewCryptoKey changes the key used for values made afterwards.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        static int cryptoKey = 444444;

        int currentCryptoKey;
        int hiddenValue;

        ObscuredInt(int value)
        {
            currentCryptoKey = cryptoKey;
            hiddenValue = value ^ currentCryptoKey;
        }

        public static void SetNewCryptoKey(int newKey)
        {
            cryptoKey = newKey;
        }

        int GetDecrypted()
        {
            return hiddenValue ^ currentCryptoKey;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.GetDecrypted();
        }

        public static ObscuredInt operator ++(ObscuredInt input)
        {
            return new ObscuredInt(input.GetDecrypted() + 1);
        }

        public static ObscuredInt operator --(ObscuredInt input)
        {
            return new ObscuredInt(input.GetDecrypted() - 1);
        }

        public bool Equals(ObscuredInt other)
        {
            return GetDecrypted() == other.GetDecrypted();
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt other && Equals(other);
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

// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredFloat (the toolkit is not part of this project).
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// A float kept in memory as its bit pattern XOR-ed with a crypto key. Each value keeps the key it
    /// was encrypted with; SetNewCryptoKey changes the key used for values made afterwards.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        static int cryptoKey = 230887;

        int currentCryptoKey;
        int hiddenValue;

        ObscuredFloat(float value)
        {
            currentCryptoKey = cryptoKey;
            hiddenValue = BitConverter.SingleToInt32Bits(value) ^ currentCryptoKey;
        }

        public static void SetNewCryptoKey(int newKey)
        {
            cryptoKey = newKey;
        }

        float GetDecrypted()
        {
            return BitConverter.Int32BitsToSingle(hiddenValue ^ currentCryptoKey);
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value.GetDecrypted();
        }

        public static ObscuredFloat operator ++(ObscuredFloat input)
        {
            return new ObscuredFloat(input.GetDecrypted() + 1f);
        }

        public static ObscuredFloat operator --(ObscuredFloat input)
        {
            return new ObscuredFloat(input.GetDecrypted() - 1f);
        }

        public bool Equals(ObscuredFloat other)
        {
            return GetDecrypted().Equals(other.GetDecrypted());
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredFloat other && Equals(other);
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

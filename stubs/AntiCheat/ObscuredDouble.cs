// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredDouble (the toolkit is not part of this project).
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// A double kept in memory as its bit pattern XOR-ed with a crypto key. Each value keeps the key it
    /// was encrypted with; SetNewCryptoKey changes the key used for values made afterwards.
    /// </summary>
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredDouble : IEquatable<ObscuredDouble>
    {
        static long cryptoKey = 210987L;

        long currentCryptoKey;
        long hiddenValue;

        ObscuredDouble(double value)
        {
            currentCryptoKey = cryptoKey;
            hiddenValue = BitConverter.DoubleToInt64Bits(value) ^ currentCryptoKey;
        }

        public static void SetNewCryptoKey(long newKey)
        {
            cryptoKey = newKey;
        }

        double GetDecrypted()
        {
            return BitConverter.Int64BitsToDouble(hiddenValue ^ currentCryptoKey);
        }

        public static implicit operator ObscuredDouble(double value)
        {
            return new ObscuredDouble(value);
        }

        public static implicit operator double(ObscuredDouble value)
        {
            return value.GetDecrypted();
        }

        public static ObscuredDouble operator ++(ObscuredDouble input)
        {
            return new ObscuredDouble(input.GetDecrypted() + 1d);
        }

        public static ObscuredDouble operator --(ObscuredDouble input)
        {
            return new ObscuredDouble(input.GetDecrypted() - 1d);
        }

        public bool Equals(ObscuredDouble other)
        {
            return GetDecrypted().Equals(other.GetDecrypted());
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredDouble other && Equals(other);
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

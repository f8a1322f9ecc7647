// Stand-in for the Anti-Cheat Toolkit plug-in: ObscuredInt, a plain int here (nothing is encrypted).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Holds a plain int. Arithmetic and comparisons go through the implicit conversions to int.
    /// </summary>
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        private int hiddenValue;

        private ObscuredInt(int value)
        {
            hiddenValue = value;
        }

        /// <summary>
        /// Nothing is encrypted here, so the value comes back unchanged.
        /// </summary>
        public static int Decrypt(int value)
        {
            return value;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.hiddenValue;
        }

        public static ObscuredInt operator ++(ObscuredInt input)
        {
            return new ObscuredInt(input.hiddenValue + 1);
        }

        public static ObscuredInt operator --(ObscuredInt input)
        {
            return new ObscuredInt(input.hiddenValue - 1);
        }

        public bool Equals(ObscuredInt other)
        {
            return hiddenValue == other.hiddenValue;
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt && Equals((ObscuredInt)obj);
        }

        public override int GetHashCode()
        {
            return hiddenValue.GetHashCode();
        }

        public override string ToString()
        {
            return hiddenValue.ToString();
        }

        public string ToString(string format)
        {
            return hiddenValue.ToString(format);
        }
    }
}

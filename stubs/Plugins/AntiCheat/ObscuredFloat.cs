// Stand-in for the Anti-Cheat Toolkit plug-in: ObscuredFloat, a plain float here (nothing is encrypted).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Holds a plain float. Arithmetic and comparisons go through the implicit conversions to float.
    /// </summary>
    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        private float hiddenValue;

        private ObscuredFloat(float value)
        {
            hiddenValue = value;
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        /// <summary>
        /// Reading the value runs no cheat check in this stub; the toolkit's ObscuredFloat compares
        /// it with a hidden fake copy and reports a mismatch to its cheating detector.
        /// </summary>
        public static implicit operator float(ObscuredFloat value)
        {
            return value.hiddenValue;
        }

        public static ObscuredFloat operator ++(ObscuredFloat input)
        {
            return new ObscuredFloat(input.hiddenValue + 1);
        }

        public static ObscuredFloat operator --(ObscuredFloat input)
        {
            return new ObscuredFloat(input.hiddenValue - 1);
        }

        public bool Equals(ObscuredFloat other)
        {
            return hiddenValue.Equals(other.hiddenValue);
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredFloat && Equals((ObscuredFloat)obj);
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

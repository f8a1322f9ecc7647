// Stand-in for the Anti-Cheat Toolkit plug-in: ObscuredBool, a plain bool here (nothing is encrypted).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Holds a plain bool; logic operators go through the implicit conversion to bool.
    /// </summary>
    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private bool hiddenValue;

        private ObscuredBool(bool value)
        {
            hiddenValue = value;
        }

        public static implicit operator ObscuredBool(bool value)
        {
            return new ObscuredBool(value);
        }

        public static implicit operator bool(ObscuredBool value)
        {
            return value.hiddenValue;
        }

        public bool Equals(ObscuredBool other)
        {
            return hiddenValue == other.hiddenValue;
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredBool && Equals((ObscuredBool)obj);
        }

        public override int GetHashCode()
        {
            return hiddenValue.GetHashCode();
        }

        public override string ToString()
        {
            return hiddenValue.ToString();
        }
    }
}

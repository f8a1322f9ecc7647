// Stand-in for the Anti-Cheat Toolkit plug-in: ObscuredString, a plain string here (nothing is encrypted).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Holds a plain string. A null string converts to a null ObscuredString and back.
    /// </summary>
    [Serializable]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        private readonly string hiddenValue;

        private ObscuredString(string value)
        {
            hiddenValue = value;
        }

        public static implicit operator ObscuredString(string value)
        {
            return value == null ? null : new ObscuredString(value);
        }

        public static implicit operator string(ObscuredString value)
        {
            return ReferenceEquals(value, null) ? null : value.hiddenValue;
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
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ObscuredString);
        }

        public override int GetHashCode()
        {
            return hiddenValue.GetHashCode();
        }

        public override string ToString()
        {
            return hiddenValue;
        }
    }
}

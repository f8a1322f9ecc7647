using System;

namespace CaltaTix.Legion.Network
{
    /// <summary>
    /// Marks a field or property that SimpleJSONExtention.Deserialize fills from the JSON key Name.
    /// Members without it are left alone. When the key is absent the member keeps its value; an
    /// absent key of a member that is not IsOptional is also logged as a warning.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class JsonFieldNameAttribute : Attribute
    {
        public JsonFieldNameAttribute()
        {
        }

        public JsonFieldNameAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The JSON key.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The key may be absent without a warning.
        /// </summary>
        public bool IsOptional { get; set; }
    }
}

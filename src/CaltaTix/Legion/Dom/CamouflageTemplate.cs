/*
 * Camouflage template from server JSON whose texture is loaded lazily from Resources.
 */
using System;
using CaltaTix.Legion.Network;
using UnityEngine;

namespace CaltaTix.Legion.Dom
{
    public class CamouflageTemplate
    {
        /// <summary>
        /// Shared sentinel whose Id of -1 is what IsDefault tests.
        /// </summary>
        public static CamouflageTemplate Default = new CamouflageTemplate
        {
            Id = -1,
            Name = "no_camo"
        };

        [JsonFieldName(Name = "id")]
        public int Id { get; private set; }
        [JsonFieldName(Name = "name")]
        public string Name { get; private set; }

        public bool IsDefault
        {
            get { return Id == -1; }
        }

        private Texture2D _texture;

        public Texture2D Texture 
        {   
            get 
            {
                // Loads "Camo/<Name>" once and caches it. An empty Name returns null, and a
                // missing resource throws instead of being cached as null.
                if (_texture == null && !string.IsNullOrEmpty(Name))
                {   
                    _texture = Resources.Load<Texture2D>("Camo/" + Name);
                    if (_texture == null)
                    {
                        throw new InvalidOperationException(string.Format("Camouflage {0} not found.", Name));
                    }   
                }   
                return _texture;    
            }   
        }   
    }
}

/*
 * Reads JSON files from the data folder next to the test binaries and turns them into Dom classes
 * with SimpleJSON's Deserialize, then checks the lookups and field mappings that depend on that
 * data.
 */
using System;
using System.IO;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Network;
using SimpleJSON;
using Xunit;

namespace Legion.Tests
{
    /// <summary>The servers' data files read into the Dom classes as LeptonAccess and QuarkAccess read them.</summary>
    public class DataTests
    {
        private static T Load<T>(string file)
        {
            // The path is resolved from the test binaries' folder, not from the current working
            // directory.
            string path = Path.Combine(AppContext.BaseDirectory, "data", file);
            return JSONNode.Parse(File.ReadAllText(path)).Deserialize<T>();
        }

        [Fact]
        public void ShopFindsOffersByItem()
        {
            var shop = Load<Shop>("shop.json");

            Assert.Equal(101, shop.GetWeaponOffer(3).Id);
            // Item 1 has no weapon offer and gets null, whereas an unknown offer id passed to
            // GetCategory throws.
            Assert.Null(shop.GetWeaponOffer(1));
            Assert.Equal(ShopCategory.Weapon, shop.GetCategory(101));
            Assert.Throws<InvalidOperationException>(() => shop.GetCategory(99999));
        }

        [Fact]
        public void DeserializeFillsNestedAndPrivateMembers()
        {
            // snake_case keys fill nested objects: socket_server becomes Server and project
            // becomes Project, and "eu" is parsed into the CloudRegionCode enum.
            var config = JSONNode.Parse("{\"status\":0,\"socket_server\":{\"name\":\"x\",\"ip\":\"127.0.0.1\",\"port\":9,\"photon\":\"p\",\"photon_region\":\"eu\",\"version\":\"2\"},"
                + "\"project\":{\"damage_factor\":1.5}}").Deserialize<StaticGameConfig>();
            Assert.Equal(9, config.Server.Port);
            Assert.Equal(CloudRegionCode.eu, config.Server.PhotonRegion);
            Assert.Equal(1.5f, config.Project.DamageFactor);
        }
    }
}

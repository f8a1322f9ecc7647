// Stand-in for the Quark server: the answers to the commands of the shop, inventory, kits, customization and the menu tutorial.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace LegionServers
{
    public static class ShopCommands
    {
        // The client's QuarkError codes these answers refuse with.
        private const int CannotEquipGadget = 10, CannotEquipCamouflage = 11, CannotSaveKit = 14, CannotSaveItem = 15, CannotPurchase = 100;

        private static readonly string[] Currencies = { "soft", "hard", "pvp" };

        /// <summary>The client's OtherOfferType values.</summary>
        private const int EnergyReset = 0, Clan = 1;

        /// <summary>How long an energy reset keeps the booster active.</summary>
        private const int BoosterSeconds = 3600;

        public static void Register(QuarkServer server, Store store)
        {
            server.On("ShopBuy", (connection, parameters) => Buy(connection, store, (int)parameters["id"]));

            server.On("UserKit", (connection, parameters) =>
            {
                int index = (int)parameters["index"];
                JsonArray weapons = parameters["weapons"] as JsonArray;
                JsonArray kits = null;
                store.UpdateProfile(p =>
                {
                    JsonArray stored = p["kits"].AsArray();
                    if (index < 0 || index >= stored.Count || weapons == null
                        || weapons.Any(w => (int)w != 0 && !Owns(p, (int)w)))
                        return;
                    stored[index] = new JsonObject { ["weapons"] = weapons.DeepClone() };
                    kits = (JsonArray)stored.DeepClone();
                });
                if (kits == null)
                    connection.SendError(CannotSaveKit, "Cannot save kit " + index);
                else
                    connection.Send("UpdateKits", kits);
            });

            server.On("UserGadget", (connection, parameters) =>
            {
                int gadgetId = (int)parameters["gadget_id"];
                JsonNode slot = store.Read("project.json")["gadgets"][gadgetId.ToString()]?["gadget_type"];
                ChangeWeapon(connection, store, (int)parameters["weapon_id"], CannotEquipGadget, weapon =>
                {
                    if (slot == null || !weapon["bought_gadgets"].AsArray().Any(g => (int)g == gadgetId))
                        return false;
                    // Equipping the gadget in place takes it off; another one takes its slot.
                    JsonArray equipped = weapon["equipped_gadgets"].AsArray();
                    bool wasOn = equipped.Any(g => (int)g == gadgetId);
                    JsonNode[] others = equipped.Where(g => (int)g != gadgetId && (int)GadgetSlot(store, (int)g) != (int)slot).ToArray();
                    equipped.Clear();
                    foreach (JsonNode g in others)
                        equipped.Add((int)g);
                    if (!wasOn)
                        equipped.Add(gadgetId);
                    return true;
                });
            });

            server.On("UserCamouflage", (connection, parameters) =>
            {
                int camouflageId = (int)parameters["camouflage_id"];
                ChangeWeapon(connection, store, (int)parameters["weapon_id"], CannotEquipCamouflage, weapon =>
                {
                    if (camouflageId != 0 && !weapon["bought_camouflage"].AsArray().Any(c => (int)c == camouflageId))
                        return false;
                    weapon["camouflage_id"] = camouflageId;
                    return true;
                });
            });

            server.On("UserArmor", (connection, parameters) =>
            {
                int id = (int)parameters["id"];
                JsonNode armors = null;
                store.UpdateProfile(p =>
                {
                    JsonObject stored = p["armors"].AsObject();
                    if (id != 0 && !stored.ContainsKey(id.ToString()))
                        return;
                    foreach (var armor in stored)
                        armor.Value["active"] = armor.Key == id.ToString();
                    armors = stored.DeepClone();
                });
                if (armors == null)
                    connection.SendError(CannotSaveItem, "No armor " + id);
                else
                    connection.Send("UpdateArmors", armors);
            });

            server.On("UserPutCustomizeItemOn", (connection, parameters) =>
            {
                string inventoryId = ((int)parameters["inv_item_id"]).ToString();
                ChangeProfile(connection, store, CannotSaveItem, p =>
                {
                    JsonNode item = p["customize_items"][inventoryId];
                    if (item == null)
                        return false;
                    p["helmet_id"] = (int)item["item_id"];
                    return true;
                });
            });

            server.On("UserTakeCustomizeItemOff", (connection, parameters) =>
            {
                // Slot 0 is the head.
                int slot = (int)parameters["slot"];
                ChangeProfile(connection, store, CannotSaveItem, p =>
                {
                    if (slot != 0)
                        return false;
                    p["helmet_id"] = 0;
                    return true;
                });
            });

            server.On("Tutorial", (connection, parameters) =>
            {
                int step = (int)parameters["step"];
                ChangeProfile(connection, store, QuarkServer.InvalidMessageFormat, p =>
                {
                    p["tutorial_step"] = step;
                    return true;
                });
            });

            // The progress markers the tutorial steps save: stored, nothing is pushed back.
            server.On("ProgressMarker", (connection, parameters) =>
                store.UpdateProfile(p => p["progress_marker"] = Math.Max((int)p["progress_marker"], (int)parameters["step"])));
        }

        private static void Buy(QuarkConnection connection, Store store, int offerId)
        {
            JsonObject shop = store.Read("shop.json").AsObject();
            string category = null;
            JsonNode offer = null;
            foreach (var group in shop)
            {
                if (group.Value[offerId.ToString()] != null)
                {
                    category = group.Key;
                    offer = group.Value[offerId.ToString()];
                    break;
                }
            }
            if (offer == null)
            {
                connection.SendError(CannotPurchase, "Unknown offer " + offerId);
                return;
            }
            string error = null;
            store.UpdateProfile(p =>
            {
                string currency = Currencies[(int)offer["price_type"]];
                int price = (int)offer["price"];
                JsonNode repaired = p["weapons"][((int)offer["item_id"]).ToString()];
                // A repair costs the worn share of the price, rounded up in floats as the client shows it.
                if (category == "repair" && repaired != null)
                    price = (int)Math.Ceiling((1f - (float)ChestCommands.Real(repaired["durability"])) * price);
                if ((int)p[currency] < price)
                {
                    error = "Not enough " + currency;
                    return;
                }
                error = category == "item_pack" ? GrantPack(p, offer["items"] as JsonArray) : Grant(p, category, (int)offer["item_id"], (int)offer["second_item_id"]);
                if (error == null)
                {
                    p[currency] = (int)p[currency] - price;
                    // The client skips the kit offers the profile has bought.
                    if (category == "kit")
                        p["additional_kits"].AsArray().Add(offerId);
                }
            });
            if (error != null)
            {
                connection.SendError(CannotPurchase, error);
                return;
            }
            connection.Send("ShopPurchase", offer.DeepClone());
            connection.Send("UpdateProfile", store.Profile.DeepClone());
        }

        /// <summary>
        /// Gives what the offer of the category sells (a chest's reward too: ChestCommands.Credit); an
        /// error text when it can't be given.
        /// </summary>
        public static string Grant(JsonObject p, string category, int itemId, int second)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            JsonObject weapons = p["weapons"].AsObject();
            JsonObject weapon = weapons[(category == "gadget" || category == "camouflage" ? second : itemId).ToString()] as JsonObject;
            switch (category)
            {
                case "weapon":
                case "weapon_rent":
                    if (weapon == null)
                    {
                        weapon = AddWeapon(p, itemId);
                        if (category == "weapon_rent")
                            weapon["expiration_date"] = now + second * 60L;
                    }
                    else if (category == "weapon")
                        weapon["expiration_date"] = 0L;
                    else if ((long)weapon["expiration_date"] > 0)
                        weapon["expiration_date"] = Math.Max(now, (long)weapon["expiration_date"]) + second * 60L;
                    return null;
                case "repair":
                    if (weapon == null)
                        return "No weapon " + itemId;
                    weapon["durability"] = 1.0;
                    return null;
                case "gadget":
                case "camouflage":
                    string list = category == "gadget" ? "bought_gadgets" : "bought_camouflage";
                    if (weapon == null)
                        return "No weapon " + second;
                    if (!weapon[list].AsArray().Any(g => (int)g == itemId))
                        weapon[list].AsArray().Add(itemId);
                    return null;
                case "grenade":
                    // The client reads an owned throwable as a weapon too (its kill count).
                    if (weapon == null)
                        AddWeapon(p, itemId);
                    AddCount(p["items"].AsObject(), itemId, 2, second);
                    return null;
                case "item":
                    AddCount(p["items"].AsObject(), itemId, 4, second);
                    return null;
                case "customize_item":
                    // An inventory entry of the customize items (type 0).
                    JsonObject personal = p["customize_items"].AsObject();
                    if (!personal.Any(i => (int)i.Value["item_id"] == itemId))
                    {
                        int id = NextId(personal);
                        personal[id.ToString()] = new JsonObject { ["id"] = id, ["item_id"] = itemId, ["type"] = 0, ["count"] = 1 };
                    }
                    return null;
                case "armor":
                    JsonObject armors = p["armors"].AsObject();
                    JsonNode armor = armors[itemId.ToString()];
                    long from = armor == null ? now : Math.Max(now, (long)armor["expire_at"]);
                    armors[itemId.ToString()] = new JsonObject
                    {
                        ["id"] = itemId, ["expire_at"] = from + second * 86400L,
                        ["active"] = armor != null ? (bool)armor["active"] : !armors.Any(a => (bool)a.Value["active"])
                    };
                    return null;
                case "premium":
                    p["premium_date"] = Math.Max(now, (long)p["premium_date"]) + second * 86400L;
                    return null;
                case "kit":
                    p["kits"].AsArray().Add(new JsonObject { ["weapons"] = new JsonArray(0, 0, 0, 0, 0) });
                    return null;
                case "chest":
                    JsonArray chests = p["chests"]["unlimited"].AsArray();
                    JsonNode chest = chests.FirstOrDefault(c => (int)c["id"] == itemId);
                    if (chest == null)
                        chests.Add(new JsonObject { ["id"] = itemId, ["count"] = 1, ["open_date"] = 0 });
                    else
                        chest["count"] = (int)chest["count"] + 1;
                    return null;
                case "chest_open":
                    // Ends the opening time of a chest of that template: it opens on the next try.
                    JsonNode opening = p["chests"].AsObject().SelectMany(list => list.Value.AsArray())
                        .FirstOrDefault(c => (int)c["id"] == itemId && ChestCommands.Real(c["open_date"]) > now);
                    if (opening == null)
                        return "No chest " + itemId + " is opening";
                    opening["open_date"] = now;
                    return null;
                case "other":
                    if (itemId == EnergyReset)
                        return ResetEnergy(p, now);
                    return itemId == Clan ? BuyClan(p) : "No other offer " + itemId;
                default:
                    return "Nothing is sold as " + category;
            }
        }

        /// <summary>The booster (the energy) is active from now for its period, and restored when that ends.</summary>
        private static string ResetEnergy(JsonObject p, long now)
        {
            JsonObject booster = p["timers"]["time_booster"].AsObject();
            booster["active_to"] = now + BoosterSeconds;
            booster["restore_at"] = now + BoosterSeconds;
            return null;
        }

        /// <summary>A player in no clan (clan_id 0) may create one once bought (clan_id -1, Model.CanCreateClan).</summary>
        private static string BuyClan(JsonObject p)
        {
            if ((int)p["clan_id"] != 0)
                return (int)p["clan_id"] > 0 ? "Already in a clan" : "The clan is bought already";
            p["clan_id"] = -1;
            return null;
        }

        /// <summary>An item pack gives each of its items (the offer's "items", as a chest's rewards).</summary>
        private static string GrantPack(JsonObject p, JsonArray items)
        {
            if (items == null || items.Count == 0)
                return "An empty pack";
            foreach (JsonNode item in items)
                ChestCommands.Credit(p, (int)item["reward_type"], (int)item["value"], (int)item["count"]);
            return null;
        }

        /// <summary>A new weapon of the profile, not worn, with no kills.</summary>
        private static JsonObject AddWeapon(JsonObject p, int id)
        {
            JsonObject weapon = new JsonObject
            {
                ["id"] = id, ["user_id"] = (int)p["id"], ["durability"] = 1.0, ["kill_count"] = 0,
                ["expiration_date"] = 0L, ["camouflage_id"] = 0, ["bought_camouflage"] = new JsonArray(),
                ["bought_gadgets"] = new JsonArray(), ["equipped_gadgets"] = new JsonArray()
            };
            p["weapons"][id.ToString()] = weapon;
            return weapon;
        }

        private static void AddCount(JsonObject items, int itemId, int slot, int count)
        {
            foreach (var item in items)
            {
                if ((int)item.Value["item_id"] == itemId && (int)item.Value["equip_type"] == slot)
                {
                    item.Value["count"] = (int)item.Value["count"] + count;
                    return;
                }
            }
            int id = NextId(items);
            items[id.ToString()] = new JsonObject { ["id"] = id, ["item_id"] = itemId, ["equip_type"] = slot, ["count"] = count };
        }

        private static int NextId(JsonObject byId)
        {
            return byId.Select(i => int.Parse(i.Key)).DefaultIfEmpty(0).Max() + 1;
        }

        /// <summary>A weapon, grenade or medkit the player has (kits hold those ids).</summary>
        private static bool Owns(JsonObject p, int id)
        {
            return p["weapons"][id.ToString()] != null || p["items"].AsObject().Any(i => (int)i.Value["item_id"] == id);
        }

        private static int GadgetSlot(Store store, int gadgetId)
        {
            JsonNode type = store.Read("project.json")["gadgets"][gadgetId.ToString()]?["gadget_type"];
            return type == null ? -1 : (int)type;
        }

        private static void ChangeWeapon(QuarkConnection connection, Store store, int weaponId, int errorCode, Func<JsonObject, bool> change)
        {
            JsonNode changed = null;
            store.UpdateProfile(p =>
            {
                JsonObject weapon = p["weapons"][weaponId.ToString()] as JsonObject;
                if (weapon != null && change(weapon))
                    changed = weapon.DeepClone();
            });
            if (changed == null)
                connection.SendError(errorCode, "Cannot change weapon " + weaponId);
            else
                connection.Send("UpdateWeapon", changed);
        }

        private static void ChangeProfile(QuarkConnection connection, Store store, int errorCode, Func<JsonObject, bool> change)
        {
            bool done = false;
            store.UpdateProfile(p => done = change(p));
            if (done)
                connection.Send("UpdateProfile", store.Profile.DeepClone());
            else
                connection.SendError(errorCode, "Cannot change the profile");
        }
    }
}

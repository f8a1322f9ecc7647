/*
 * Fills one row of the special offer reward list. SetData picks the large image, label text and
 * label color by reward type. Currency rewards show their amount with the currency icon and color,
 * and premium shows a localized duration. Armor, customize items, items and chests show their view
 * sprite and name. Weapons, grenades and rented weapons are colored by rarity. A reward type
 * matched by no branch leaves the previous contents, except that the small icon is hidden.
 */
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.UI
{
	public class SpecialOfferUIElement : LegionBehaviour
	{
		[SerializeField]
		private Sprite _goldImage;
		[SerializeField]
		private Sprite _silverImage;
		[SerializeField]
		private Sprite _premiumImage;
		[SerializeField]
		private Text _label;
		[SerializeField]
		private Image _largeImage;
		[SerializeField]
		private Image _smallIcon;
		[SerializeField]
		private Color _itemTextColor = Color.white;

		public void SetData(UserReward reward, int index)
		{
			// Hidden first because only hard and soft rewards show the small icon.
			_smallIcon.gameObject.SetActive(false);

			if (reward.RewardType == UserRewardType.Hard)
			{
				CurrencyView hardView = ViewSettings.GetCurrencyView(ShopCurrency.Hard);
				_smallIcon.gameObject.SetActive(true);
				_smallIcon.sprite = hardView._icon;
				_largeImage.sprite = _goldImage;
				_label.text = reward.Value.ToString();
				_label.color = hardView._color;
			}
			else if (reward.RewardType == UserRewardType.Soft)
			{
				CurrencyView softView = ViewSettings.GetCurrencyView(ShopCurrency.Soft);
				_smallIcon.gameObject.SetActive(true);
				_smallIcon.sprite = softView._icon;
				_largeImage.sprite = _silverImage;
				_label.text = reward.Value.ToString();
				_label.color = softView._color;
			}
			else if(reward.RewardType == UserRewardType.Premium)
			{
				// Premium reuses the hard currency color but shows no small icon.
				CurrencyView hardView = ViewSettings.GetCurrencyView(ShopCurrency.Hard);
				_largeImage.sprite = _premiumImage;
				_label.text = I2.Loc.ScriptLocalization.Get("PREMIUM") + " " + Utilities.MinutsToShortTimeStringNoColor(reward.Value, false);
				_label.color = hardView._color;
			}
			else if(reward.RewardType == UserRewardType.Armor)
			{
				int itemId = reward.Value;
				ArmorViewData armor = ViewSettings.GetArmorViewDataById(itemId);
				ArmorTemplate armorTemplate = CoreModel.StaticGameData.GetArmorTemplate(itemId);
				_largeImage.sprite = armor.ViewSettings.WeaponShopSprite;
				_label.text = UiResources.GetRewardPresentationString(reward, CoreModel, ViewSettings);
			}
			else if(reward.RewardType == UserRewardType.CustomizeItem)
			{
				int itemId = reward.Value;
				PersonalViewData personal = ViewSettings.GetPersonalViewDataById(itemId);
				PersonCustomizeTemplate customizeTemplate = CoreModel.StaticGameData.GetPersonalItem(itemId);
				_largeImage.sprite = personal.ViewSettings.WeaponShopSprite;
				// Customize item names are always localized under the "Helmet/" prefix.
				_label.text = I2.Loc.ScriptLocalization.Get("Helmet/" + customizeTemplate.Name);
			}
			else if(reward.RewardType == UserRewardType.Grenade ||
				reward.RewardType == UserRewardType.UserWeapon ||
				reward.RewardType == UserRewardType.RentWeapon)
			{
				WeaponStatus status = WeaponStatus.STANDART;

				int itemId = reward.Value;
				WeaponViewSettings viewData = ViewSettings.GetWeaponViewDataById(itemId);
				WeaponTemplate weaponTemplate = CoreModel.StaticGameData.GetWeapon(itemId);

				string labelText = string.Empty;
				ShopOffer offer = null;
				if(weaponTemplate.Category == WeaponCategory.Grenade)
				{
					offer = CoreModel.Shop.GetGrenaderOffer(weaponTemplate.Id);
				}
				else
				{
					CoreModel.Shop.TryGetWeaponOffer(weaponTemplate.Id, out offer);
				}

				// Non-legendary weapons whose shop offer is priced in hard currency are shown as
				// PREMIUM. A missing offer logs an error and keeps the template's own status.
				if (weaponTemplate != null)
				{
					labelText = UiResources.GetRewardPresentationString(reward, CoreModel, ViewSettings);

					status = weaponTemplate.Status;
					if (status != WeaponStatus.LEGENDARY)
					{
						if (offer == null)
						{
							Debug.LogError("no offer for weapon: " + weaponTemplate.Name);
						}
						else if (offer.Currency == ShopCurrency.Hard)
						{
							status = WeaponStatus.PREMIUM;
						}
					}
				}

				// Legendary rows get a pink-violet label, premium rows a gold label, and all
				// others white.
				switch (status)
				{
					case WeaponStatus.LEGENDARY:
						_label.color = new Color(1.0f, 0.6f, 1.0f);
						break;
					case WeaponStatus.PREMIUM:
						_label.color = new Color(1.0f, 0.8f, 0.4f);
						break;
					default:
						_label.color = Color.white;
						break;
				}

				_label.text = labelText;

				_largeImage.sprite = viewData.WeaponShopSprite;
		
			}
			else if (reward.RewardType == UserRewardType.Item)
			{

				int itemId = reward.Value;
				ItemViewData item = ViewSettings.GetItemViewDataById(itemId);
				ItemTemplate itemTemplate = CoreModel.StaticGameData.GetItem(itemId);
				_largeImage.sprite = item.ViewSettings.WeaponShopSprite;
				// Item names are localized under the "Weapons/WeaponName" prefix.
				_label.text = I2.Loc.ScriptLocalization.Get("Weapons/WeaponName" + itemTemplate.Name);
			}
			else if(reward.RewardType == UserRewardType.Chest)
			{
				int chestId = reward.Value;
				ChestTemplate chestTemplate = CoreModel.StaticGameData.GetChest(chestId);
				_label.text = I2.Loc.ScriptLocalization.Get(chestTemplate.Name);
				// The chest template name is the localization key and also the sprite path under
				// the "Chest/" resources folder.
				_largeImage.sprite = UnityEngine.Resources.Load<Sprite>("Chest/" + chestTemplate.Name);
			}
		}
	}
}

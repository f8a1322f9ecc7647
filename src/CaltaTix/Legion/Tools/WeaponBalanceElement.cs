/*
 * Fills one weapon row of the balance list from a computed WeaponBalanceItem: localized name,
 * icon, a colored block of per-shot stats, peak damage per second, and two gauges for probable
 * damage rate at distance and time to kill.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.Tools
{
    public class WeaponBalanceElement : MonoBehaviour
	{
		[SerializeField] 
		private Text _name;

		[SerializeField] 
		private Image _icon;

		[SerializeField]
		private Text _parameters;

		[SerializeField]
		private Text _maxDps;

		[SerializeField] 
		private BalanceGauge _distanceDpsGauge;

	    [SerializeField]
	    private BalanceGauge _killTimeGauge;

		[SerializeField] 
		private float _targetCircleSpace = 1.0f;

		public void SetData(WeaponBalanceItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("weapon item");
			}

			_name.text = I2.Loc.ScriptLocalization.Get("Weapons/WeaponName" + item.Name, false);
			_icon.sprite = item.Icon;
			// Hit probability is a 0..1 fraction shown as a percent, e.g. 0.456 becomes 45.6%;
			// rich-text color tags tint each line.
			_parameters.text = string.Format("<color=red>dmg = {0} hp</color>\n" +
			                                 "<color=blue>spd = {1} spm</color>\n" +
			                                 "<color=brown>disp = {2}°</color>\n" +
			                                 "<color=yellow>prob = {3}</color>",
			                                 item.AlphaDamage, item.ShotsPerMin.ToString("f1"),
			                                 item.SpreadAngle.ToString("f1"),
			                                 (item.Probability*100).ToString("f1")+"%");

			_maxDps.text = item.MaxDps.ToString("f1");

		    float dps = item.ProbableDamageOnDistance;
            float killtime = item.KillTimeSeconds;
		    int killShots = item.KillShotCount;

		    // Each gauge scales its bar against its own serialized min and max.
		    _distanceDpsGauge.SetData(dps, dps.ToString("f1") + " hps");
		    _killTimeGauge.SetData(killtime, string.Format("{0} sec ({1} shots)", killtime.ToString("f2"), killShots));
        }
    }
}

/*
 * Fills a map loading screen with the localized map and round names, the round description, a
 * splash sprite and a random tip. Separately, Start polls each frame until the gateway is
 * initialized and then shows the API version with the current gateway's localized code.
 */
using I2.Loc;
using CaltaTix.Legion;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUiLevelLoader : LegionBehaviour
{
	public const int TUTORIAL_SHOW_LAUNCH_LIMIT = 30;
	
	public const int TUTORIAL_SPLASHED_COUNT = 1;
	
	public RectTransform _root;
	
	public Text _mapNameText;
	
	public Text _mapRoundTypeDescText;
	
	public Text _versionText;
	
	public Image _mapSplashImage;
	
	public Text _tipText;
	
	public bool _testTutorialSplashed = true;
	
	private IEnumerator Start()
	{
		while (!CoreModel.Gateways.IsGatewayInitialized)
		{
			yield return null;
		}
		if (_versionText != null)
		{
			_versionText.text = CoreModel.ApiVersion + " <color=green>" + ScriptLocalization.Get(CoreModel.Gateways.Current.Code) + "</color>";
		}
	}
	
	public void SetInfo(CaltaTix.Legion.Dom.Map map, CaltaTix.Legion.Quark.QuarkRoomType type)
	{
		// The same localization key serves as the round name and, with "Description" appended, as
		// the key for the description text.
		string roundTypeLocalizationString = Utilities.GetRoundTypeLocalizationString(type);
		_mapNameText.text = ScriptLocalization.Get(map.Name) + " <color=white>" + ScriptLocalization.Get(roundTypeLocalizationString) + "</color>";
		_mapRoundTypeDescText.text = ScriptLocalization.Get(roundTypeLocalizationString + "Description");
		// Splash sprites are looked up in Resources by the map's resource name; a missing sprite
		// keeps the previous image and only logs an error.
		Sprite sprite = Resources.Load<Sprite>("MapSplashScreen/" + map.ResourceName);
		if (sprite != null)
		{
			_mapSplashImage.sprite = sprite;
		}
		else
		{
			Debug.LogError("no splash for map! " + map.Name);
		}
		string text = string.Empty;
		AdviceBehaviour adviceBehaviour = Object.FindObjectOfType<AdviceBehaviour>();
		if (adviceBehaviour != null)
		{
			text = adviceBehaviour.GetRandomAdvice();
		}
		else
		{
			Debug.LogError("no advice controller");
		}
		_tipText.text = text;
		StartCoroutine(WaitingEffects());
	}
	
	private IEnumerator WaitingEffects()
	{
		yield break;
	}
}

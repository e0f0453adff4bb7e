/*
 * Sets this sprite to a country flag, for the attacker when playerIconType is 1 and for the
 * defender otherwise. In replay mode both names come from the replay info; in a live match the
 * attacker is the local user and the defender comes from the PvP setup. A name with no matching
 * flag falls back to the Secret flag.
 */
using UnityEngine;

public class PlayerCountryIcon : MonoBehaviour {

	public int playerIconType;
	private DatabaseManager dbManager;

	private SpriteRenderer iconSpriteRender;

	// Use this for initialization
	void Start () {
		dbManager = DatabaseManager.getRuntime ();

		iconSpriteRender = transform.GetComponent<SpriteRenderer> ();

		string attacker_countryName = dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.replay ? dbManager.replayInfo.attacker.memberCountryName :  dbManager.userInfo.countryName;
		string defender_countryName = dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.replay ? dbManager.replayInfo.defender.memberCountryName :  dbManager.pvpSetInfoObject.memberCountryName ;


		if(playerIconType == 1){

			setIconImage(attacker_countryName);
		}else{

			setIconImage(defender_countryName);
		}
	}

	private void setIconImage(string countryName){
		Sprite flagSprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/"+countryName);

		if(flagSprite == null){
			flagSprite = Resources.Load<Sprite>("UI/MenuDialog/Textures/Country/Secret");
		}

		iconSpriteRender.sprite = flagSprite;
	}
}

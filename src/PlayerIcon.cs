using UnityEngine;

public class PlayerIcon : MonoBehaviour {

	public int playerIconType;
	private DatabaseManager dbManager;

	private SpriteRenderer iconSpriteRender;

	// Use this for initialization
	void Start () {
		dbManager = DatabaseManager.getRuntime ();

		iconSpriteRender = gameObject.GetComponent<SpriteRenderer> ();

		// A null user URL becomes empty so the Contains check can run, which sends it down the
		// totem path.
		string attacker_fbImg = dbManager.userInfo.fbImageURL == null? string.Empty: dbManager.userInfo.fbImageURL;

		string attacker_img = dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.replay ? dbManager.replayInfo.attacker.img : attacker_fbImg;
		string defender_img = dbManager.pvpSetInfoObject.pvpMode == PvpModeSet.replay ? dbManager.replayInfo.defender.img :  dbManager.pvpSetInfoObject.img;

		if(playerIconType == 1){

			setIconImage(attacker_img,dbManager.tribeInfo.photoID_Totem,attacker_img.Contains("https://"));
		}else{ 

			setIconImage(defender_img,dbManager.enemyTribeInfo.photoID_Totem,defender_img.Contains("https://"));
		}
	}

	private void setIconImage(string iconURL,int totemID,bool haveFBIcon){
		float scaleValue = haveFBIcon ? 0.35f : 1f;
		transform.localScale = new Vector3(scaleValue,scaleValue,1f);

		if (haveFBIcon) {
			dbManager.socialHub.getFBimage (iconURL, x => 
			{
				iconSpriteRender.sprite = x;
			});
		}
    	else{
			// A totem ID of 12, for instance, loads Totem/Textures/TotemTop_012.
			iconSpriteRender.sprite = Resources.Load<Sprite>("Totem/Textures/TotemTop_" + totemID.ToString("000"));
		}
	}
}

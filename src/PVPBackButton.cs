/*
 * On tap, closes the parent's BattleResultDialog if one is present, then asks the PvP game manager
 * to go back to the SLG scene with the tapped object.
 */
using UnityEngine;

public class PVPBackButton : MonoBehaviour 
{
	private PVPGameManager gameManager;

	// Use this for initialization
	void Start () 
	{
		gameManager = PVPGameManager.getRuntime();

		UIEventListener	listener = gameObject.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += backButtonPress;	
	}

	public void	backButtonPress(GameObject gameObj)
	{   
		BattleResultDialog result = transform.parent.GetComponent<BattleResultDialog>();
		if (result != null)
		{
			result.closeResult();
		}

		gameManager.backToSLG(gameObj);
	}
}

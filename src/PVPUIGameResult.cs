/*
 * Fills and shows the end-of-match result panel. gameStepUse reacts to game steps: GameStart hides
 * the UIFolider child, and GameOverShow copies the manager's GameResultInfo into the text meshes,
 * HP bar and dino portrait through the write-only properties, then activates the panel and adds a
 * bounce. setResultType switches between the win set (background, first coin line, summon points)
 * and the fail set (background, second coin line, fail text). Any other step changes nothing.
 */
using UnityEngine;
public class PVPUIGameResult : MonoBehaviour {
	public Transform failText;
	public Transform checkButton;
	public Transform winBackGround;
	public Transform failBackGround;
	public Transform dinoInfo;
	public TextMesh playerNameTextMesh;
	public TextMesh playerLevelTextMesh;
	public TextMesh expTextMesh;
	public TextMesh coinTextMesh_01;
	public TextMesh coinTextMesh_02;
	public TextMesh rankTextMesh;
	public TextMesh dinoLevelTextMesh;
	public TextMesh summonPointTextMesh;
	public HealthBar dinoHpBar;
	public Transform dinoPic;
	public Transform coinIcon_01;
	public Transform coinIcon_02;
	public Transform summonIcon;

	public string playerName{
		set{ playerNameTextMesh.text = "Name : "+value; }
	}

	public int playerLevel{
		set{ playerLevelTextMesh.text = "Tribe LV : "+value; }
	}
	public int exp{
		set{ expTextMesh.text = "Exp : "+value; }
	}

	/// <summary>
	/// Both coin lines get the same text because only one of them is visible, depending on the
	/// result.
	/// </summary>
	public int coin{
		set{ 
			coinTextMesh_01.text = " x "+value;
			coinTextMesh_02.text = " x "+value;
		}
	}

	public int rank{
		set{ rankTextMesh.text = "Rank : "+value; }
	}
	
	public int dinoLevel{
		set{ dinoLevelTextMesh.text = "Dino LV : "+value; }
	}

	public int summonPoint{
		set{summonPointTextMesh.text = " x "+value;}
	}

	// Use this for initialization
	void Start () {
		failText.gameObject.SetActive (false);
		// Starts hidden; only the GameOverShow step in gameStepUse turns the panel on.
		transform.FindChild ("UIFolider").gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {

	}

	public void setResultType(bool result){
		if(result)
		{
			winBackGround.gameObject.SetActive(true);
			coinIcon_01.gameObject.SetActive(true);
			coinTextMesh_01.gameObject.SetActive(true);

			coinIcon_02.gameObject.SetActive(false);
			coinTextMesh_02.gameObject.SetActive(false);

			summonIcon.gameObject.SetActive(true);
			summonPointTextMesh.gameObject.SetActive(true);

			failBackGround.gameObject.SetActive(false);
			failText.gameObject.SetActive(false);
		}
		else
		{
			winBackGround.gameObject.SetActive(false);
			coinIcon_01.gameObject.SetActive(false);
			coinTextMesh_01.gameObject.SetActive(false);

			coinIcon_02.gameObject.SetActive(true);
			coinTextMesh_02.gameObject.SetActive(true);

			summonIcon.gameObject.SetActive(false);
			summonPointTextMesh.gameObject.SetActive(false);

			failBackGround.gameObject.SetActive(true);
			failText.gameObject.SetActive(true);
		}
	}

	public void setHP(float pp){
		dinoHpBar.initialize (pp);
	}

	public void setDinoSprote(int dinoID){
		// A dinoID of 5, for instance, loads Dino/Icons/DinoPick_No005.
		Sprite dinoSprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No"+ dinoID.ToString("000"));
		SpriteRenderer tempSprite = dinoPic.GetComponent<SpriteRenderer>();
		tempSprite.sprite=dinoSprite;
	}

	public void setResult(){
		GameResultInfo info = PVPGameManager.getRuntime().gameResultInfo;

		playerName = info.playerName;
		playerLevel = info.playerLevel;
		coin = info.coin;
		// Rank is always written as 0; no value from the result info is used for it.
		rank = 0;

		setHP(info.dinoHP);
		dinoLevel = info.dinoLevel;
		setDinoSprote(info.dinoSpriteID);

		setResultType(info.gameResult);

		summonPoint = info.summonPoint;

		exp = info.exp;
	}

	


	public void gameStepUse(PVPGameManager.PVPGameStep targetGameStep){
		if(targetGameStep == PVPGameManager.PVPGameStep.GameStart){
			transform.FindChild ("UIFolider").gameObject.SetActive (false);
		}else if(targetGameStep == PVPGameManager.PVPGameStep.GameOverShow){
			// Filling runs before activation so the panel never appears with stale values.
			setResult ();
			transform.FindChild("UIFolider").gameObject.SetActive (true);
			gameObject.AddComponent<BouncyEffect>().begin(0.4f , 1.5f , 1.5f ,0.05f ,-0.1f);
		}
	}
}

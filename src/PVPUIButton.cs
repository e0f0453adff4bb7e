/*
 * Runs the dinosaur skill button: a fill image rises with skillEnergy, the button is enabled only
 * at full energy, and a Spine glow loops while the skill is ready. Other code writes skillEnergy;
 * Update clamps it to 0 to 1, eases a displayed value toward it and moves the images each frame. A
 * touch start, or a tap unless donotUseTap is set, asks the game manager to use the skill when
 * energy is full and the dino is not already in its skill state.
 */
using UnityEngine;

public class PVPUIButton : UIComponent {
	public UIScrollField skillImageScrollField;
	public UIButton skillButton;
	public UIEventListener skillButtonEventListener;
	public UIIcon dinoSkillGrayImageIcon;
	public UIIcon dinoSkillImageIcon;
	public SkeletonAnimation skillEffect;

	public float skillEnergy = 0;

	private float nowSkillEnergy = 0;

	private float imageHeight = 0; 
	public bool donotUseTap;


	// Use this for initialization
	void Start () {
		imageHeight = dinoSkillGrayImageIcon.height;

		skillEffect.state.Complete += completeDelegate;
		skillEffect.gameObject.SetActive (false);

		skillButtonEventListener.OnTouchStartDelegateList += onSkillButtonPress;
		if(!donotUseTap){
		skillButtonEventListener.OnTapDelegateList += onSkillButtonPress;
		
		}
		skillButtonEventListener.OnDragStartDelegateList += UIEventListener.blockDragEvent;

		hide ();
		show ();
	}
	
	private bool skillEffectShow = false;
	private float bringTimer = 0f;

	void Update(){
		if(skillEnergy >= 1){
			skillEnergy = 1;
			skillButton.enabled = true;
		}

		if(skillEnergy <= 0){
			skillEnergy = 0;
			skillEffectShow = false;
			skillButton.enabled = false;
		}

		if(nowSkillEnergy != skillEnergy){
			// Each frame closes a third of the gap: from 0.6 toward 0.9 the value becomes 0.7,
			// then about 0.767. When energy drops the gap is negative, so the value snaps straight
			// down after one step.
			nowSkillEnergy += (skillEnergy - nowSkillEnergy) / 3;
			if((skillEnergy - nowSkillEnergy) < 0.003f){
				nowSkillEnergy = skillEnergy;
			}
		}

		// With an image height of 2, energy 0 gives -1, 0.5 gives 0 and 1 gives 1; the colored
		// icon gets the opposite offset.
		float pos_Y = -(imageHeight / 2) + imageHeight * nowSkillEnergy;

		skillImageScrollField.transform.localPosition = new Vector3 (skillImageScrollField.transform.localPosition.x, pos_Y, skillImageScrollField.transform.localPosition.z);
		dinoSkillImageIcon.transform.localPosition = new Vector3(dinoSkillImageIcon.transform.localPosition.x,-pos_Y, dinoSkillImageIcon.transform.localPosition.z);

		if(nowSkillEnergy >= 1 && PVPGameManager.getRuntime().dino.actionState != PVPDino.ActionState.skill && DatabaseManager.getRuntime().pvpSetInfoObject.pvpMode != PvpModeSet.replay){
			if(!skillEffectShow){
				skillEffect.gameObject.SetActive(true);
				skillEffect.state.SetAnimation(0 ,"skill_button", false);
				bringTimer = 0f;
				skillEffectShow = true;
			}else{
				bringTimer += Time.deltaTime;
				// Clearing the flag after 2.5 s lets the next frame replay the glow, so it repeats
				// while the skill stays ready.
				if(bringTimer >= 2.5f)
					skillEffectShow = false;
			}
		}
	}

	public void setSkillIcon(int skillID){
		dinoSkillGrayImageIcon.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite> ("Ability/Icons/Ability_"+skillID.ToString("000")+"_disable");
		dinoSkillImageIcon.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite> ("Ability/Icons/Ability_"+skillID.ToString("000"));
	}

	public void completeDelegate(Spine.AnimationState state, int trackIndex, int loopCount){
		skillEffect.gameObject.SetActive (false);
	}

	public void onSkillButtonPress(GameObject go){


		if(skillEnergy >= 1 && PVPGameManager.getRuntime().dino.actionState != PVPDino.ActionState.skill){
			skillEffect.gameObject.SetActive(false);
			gameObject.AddComponent<BouncyEffect>().begin(0.2f , 0.6f , 0.5f ,0.4f ,-0.1f);
			PVPGameManager.getRuntime().skillItemUse(gameObject);
		}
	}



}

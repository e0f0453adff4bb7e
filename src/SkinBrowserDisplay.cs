/*
 * One page of the skin browser, showing a skin's name, description, series emblem and an animated
 * dino model on a locked or unlocked background. setDino reloads only when the skin changes. The
 * model loads in a coroutine, and a counter token lets a newer request throw away an older load
 * that finishes late. The model's renderer and clipping follow the page's show, hide and cutoff
 * calls, and Update advances its skeleton animation while it is visible.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SkinBrowserDisplay : UIIcon {
	private DatabaseManager dbManager;
	private NPCatlasManager dinoAtlasManager;
	private Transform dino;
	private SkeletonFixedAnimation sAnim;

	public SpriteRenderer seriesIcon;
	public TextMeshEx nameLabel;
	public TextMeshEx descLabel;
	public UIIcon littleman;
	public UIIcon lockhead;
	public Transform bgLarge;
	public Transform bgNormal;
	public Transform bgLargeLock;
	public Transform bgNormalLock;


	private int curSkin;
	private int dinoStaticID;
	private Vector4 _cutoffArea;
	/// <summary>
	/// 0.035 is the normal scale and 0.0117 the scale for wide models; updateBG compares against
	/// 0.035 to pick the background size.
	/// </summary>
	private float scale = 0.035f;
	/// <summary>
	/// Raised on each load request; createDino compares its captured value after each wait.
	/// </summary>
	private int loadToken;

	public SkinBrowserDisplay(){}

	public void initialize(){
		dbManager = DatabaseManager.getRuntime();
		dinoAtlasManager = dbManager.GetComponent<NPCatlasManager>();

		width = bgNormal.GetComponent<UIComponent>().width;
		height = bgNormal.GetComponent<UIComponent>().height;

		// Sits a third of the width left of center; createDino rescales this offset with the
		// model.
		littleman.transform.localPosition = new Vector3(-width/3,0,-0.1f);

		hide();
	}

	private void Update(){
		if(dino!=null && !isHiding()){
			sAnim.Update(Time.deltaTime);
		}
	}

	public void setDino(int dinoStaticID,int curSkin){
		// The background is refreshed on every call, so ownership changes show even when the model
		// is not reloaded.
		if(this.curSkin!=curSkin){
			this.curSkin = curSkin;
			this.dinoStaticID = dinoStaticID;
			updateInfo();
		}
		updateBG();
	}

	private void updateInfo(){
		if(dino!=null){
			GameObject.Destroy(dino.gameObject);
			dino = null;
		}

		// The default skin shows the dino's name and no description; any other skin shows its own
		// name and getDesc.
		if(curSkin!=dbManager.dinoSettings[dinoStaticID].defaultSkinId){
			// IDs are padded to five digits, e.g. 42 becomes "00042", for locale keys and asset
			// names.
			nameLabel.setText(dbManager.localeString("dinoSkins",curSkin.ToString("00000"),"name"));
			descLabel.setText(getDesc());
		}else{
			nameLabel.setText(dbManager.localeString("dinos",dinoStaticID.ToString(),"name"));
			descLabel.setText(String.Empty);
		}

		seriesIcon.sprite = Resources.Load<Sprite>("Dino/Icons/Skin_Emblem/emblem_"+dbManager.dinoSkinsStatic[curSkin].themeId.ToString("00"));

		loadToken++;
		StartCoroutine("createDino");
	}

	private string getDesc(){
		DinoSkinStaticInfoObject skinData = dbManager.dinoSkinsStatic[curSkin];
		string desc = String.Empty;
		// A priced skin shows the purchased text only when owned. A free skin shows the nation war
		// text if a nation war reward gives it, else the altar text, else its own description.
		if(skinData.cost>0){
			if(dbManager.possessDinoSkinsList.Contains(curSkin)){
				desc = dbManager.localeString("dialogs","skinBrowser","purchased");
			}else{
				desc = String.Empty;
			}
		}else if(scanNationWarRewards()){
			desc = dbManager.localeString("dialogs","skinBrowser","nationWarNow");
		}else if(scanAltarRewards()){
			desc = dbManager.localeString("dialogs","skinBrowser","altarNow");
		}else{
			desc = dbManager.localeString("dinoSkins",curSkin.ToString("00000"),"desc");
		}
		return desc;
	}

	private bool scanNationWarRewards(){
		// Walks three reward tables; a gift matches when its type equals the skin ID.
		for(int i=0;i<3;i++){
			RankRewardInfoObject[] settings = dbManager.nationWarSettings.rewards[i];
			for(int j=0;j<settings.Length;j++){
				for(int k=0;k<settings[j].gifts.Count;k++){
					if(settings[j].gifts[k].type==curSkin){
						return true;
					}
				}
			}
		}
		return false;
	}

	private bool scanAltarRewards(){
		List<GuildStaticAltarDevoteGifts> settings = dbManager.guildStaticAltarDevoteInfo.altarDevoteGifts;
		for(int i=0;i<settings.Count;i++){
			for(int j=0;j<settings[i].rewards.Count;j++){
				if(settings[i].rewards[j].type==curSkin){
					return true;
				}
			}
		}
		return false;
	}

	private IEnumerator createDino(){
		int token = loadToken;
		GameObject dinoObj = null;
		yield return StartCoroutine(AssetBundleResources.createDinoObject(curSkin.ToString("00000"),new Vector3(20,-120,-9.5f),Quaternion.identity,(GameObject obj)=>{
			dinoObj = obj;
		}));
		// A newer request started during the load, so this result is destroyed and dropped.
		if(token!=loadToken){
			if(dinoObj!=null){
				GameObject.Destroy(dinoObj);
			}
			yield break;
		}
		Transform dinoTransform = dinoObj.transform;
		dinoTransform.parent = transform;
		// Waits one frame after parenting, then checks the token again.
		yield return null;
		if(token!=loadToken){
			GameObject.Destroy(dinoObj);
			yield break;
		}

		dinoTransform.Find("HPBar").GetComponent<HealthBar>().hide();
		sAnim = dinoTransform.GetComponent<SkeletonFixedAnimation>();
		sAnim.state.SetAnimation(0,"idle",true);

		Vector3 dinoOffset = DinoUIDisplay.getDinoCenter(dinoTransform.GetComponent<Dino>());
		Bounds size = dinoTransform.GetComponent<MeshFilter>().mesh.bounds;
		float dinoWidth = size.size.x;
		// A model whose width times 0.035 exceeds 13 is drawn at about a third of that scale; e.g.
		// a mesh width of 400 gives 14, so the scale becomes 0.0117.
		scale = (dinoWidth*0.035f > 13f)? 0.0117f : 0.035f;

		dinoTransform.localScale = new Vector3(scale,scale,1);
		// The model's center offset is rescaled from the base 0.035, and littleman is scaled and
		// moved by the same ratio.
		dinoTransform.localPosition = new Vector3(dinoOffset.x/0.035f*scale*-1,0,0);
		littleman.transform.localScale = new Vector3(scale/0.035f,scale/0.035f,1);
		littleman.transform.localPosition = new Vector3(-width/3*scale/0.035f,0,-0.1f);

		dino = dinoTransform;

		// A page hidden during the load keeps the model's renderer off.
		dinoTransform.GetComponent<Renderer>().enabled = !isHiding();
		dinoAtlasManager.applyCutoffSkin("Dino_"+curSkin.ToString("00000"),this.sAnim);

		setDinoCutoff();

		int dinoType = dbManager.dinoSettings[dinoStaticID].dinoZooType;
		if(dinoType==(int)Constant.Dinos.DINO_TYPE.MUTATION){///village dino
			dino.GetComponent<SkeletonAnimation>().state.SetAnimation(0,"idle_village",true);
		}
		updateBG();
	}

	private void updateBG(){
		bool isLocked = !dbManager.possessDinoSkinsList.Contains(curSkin);
		// All four backgrounds are pushed back to z 2, then one is brought forward according to
		// lock state and scale.
		bgNormal.localPosition = new Vector3(0,0,2);
		bgLarge.localPosition = new Vector3(0,0,2);
		bgNormalLock.localPosition = new Vector3(0,0,2);
		bgLargeLock.localPosition = new Vector3(0,0,2);

		if(isLocked){
			if(scale==0.035f){
				bgNormalLock.localPosition = new Vector3(0,0,0);
			}else{
				bgLargeLock.localPosition = new Vector3(0,0,0);
			}
			lockhead.show();
		}else{
			if(scale==0.035f){
				bgNormal.localPosition = new Vector3(0,0,0);
			}else{
				bgLarge.localPosition = new Vector3(0,0,0);
			}
			lockhead.hide();
		}
	}

	public override void show(){
		if(dino!=null){
			dino.GetComponent<Renderer>().enabled = true;
		}

		base.show();
	}

	public override void hide(){
		if(dino!=null){
			dino.GetComponent<Renderer>().enabled = false;
		}
		lockhead.hide();
		base.hide();
	}

	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea){
		// Stored so that a model finishing its load later gets the same clipping.
		this._cutoffArea = _cutoffArea;
		lockhead.setCutoff(_cutoff,_cutoffArea);
		setDinoCutoff();
		base.setCutoff(_cutoff,_cutoffArea);
	}

	private void setDinoCutoff(){
		if(dino!=null){
			// A property block sets the clipping area on this renderer without changing its
			// material.
			MaterialPropertyBlock block = new MaterialPropertyBlock();
			block.SetVector("_ClippingArea",_cutoffArea);
			dino.GetComponent<MeshRenderer>().SetPropertyBlock(block);
		}
	}
}

/*
 * Runs a gacha reveal: the camera pans to the totem, the routine waits for the insertCoin trigger,
 * then zooms the totem, fires a beam, throws one egg per gift into a grid and cracks them in
 * order. Each dino gift whose dinoBookList entry is still false gets a highlight reel, with its
 * dino preloaded before the show starts. The reel background is stored in highlightReelBG and
 * reused; prepareDinoHighlightReel or dinoHighlightReel creates it, and destroy() removes it.
 * initialize must run before play or either dinoHighlightReel overload, because it sets dbManager
 * and cameraCtrl.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaponAnimation : MonoBehaviour {
	[HideInInspector]
	public CoroutineUtility.Trigger insertCoin = new CoroutineUtility.Trigger();

	private DatabaseManager dbManager;
	private CameraControl cameraCtrl;
    /// <summary>
    /// Overwritten by play with the totem passed in.
    /// </summary>
    public Transform totem;

	/// <summary>
	/// Shared by every highlight reel. It is parked at z 50 between reels and is destroyed only by
	/// destroy().
	/// </summary>
	private GachaponBackground highlightReelBG;

	public void initialize() {
		dbManager = DatabaseManager.getRuntime();
		cameraCtrl = CameraControl.getRuntime();
	}

	public void destroy() {
		// Only the background outlives a run of play; play destroys its eggs, beam and preloaded
		// dinos itself.
		if(highlightReelBG != null) Destroy(highlightReelBG.gameObject);
	}

    /// <summary>
    /// Gift types from 2000 to 2999 are dinos with static ID type-2000. A dino is highlighted only
    /// on its first copy in the pull, and only if its book entry is false. For gifts 2005, 2005,
    /// 1001 with entry 5 unset, isHighlighted becomes true, false, false and highlightDinoIDs holds
    /// just 2005.
    /// </summary>
    public IEnumerator play(Transform totem, int resourceType, ItemInfoObject[] giftArray) {
		List<bool> isHighlighted = new List<bool>();
		List<int> highlightDinoIDs = new List<int>();
		for(int i=0; i<giftArray.Length; i++) {
			isHighlighted.Add(false);
			int type = giftArray[i].type;
			if(type < 2000 || type >= 3000) continue;

			if(!dbManager.dinoBookList[type-2000] && highlightDinoIDs.FindIndex(y => y == type) < 0) {
				isHighlighted[i] = true;
				highlightDinoIDs.Add(type);
			}
		}

		// Loads every highlighted dino before the animation, so reels later in the show don't wait
		// on asset loading. highlightDino stays parallel to highlightDinoIDs.
		List<Transform> highlightDino = new List<Transform>();
		for(int i=0; i<highlightDinoIDs.Count; i++) {
			GameObject dinoObj = null;
			// The skin id is padded to five digits, so 42 becomes "00042". The callback hands back
			// the created object.
			yield return StartCoroutine(AssetBundleResources.createDinoObject(dbManager.dinoSettings[highlightDinoIDs[i]-2000].defaultSkinId.ToString("00000"), new Vector3(20f, -120f, -9.5f), Quaternion.identity, obj => dinoObj = obj));
			
			Transform dino = dinoObj.transform;
			dino.gameObject.AddComponent<GachaponDino>().initialize();
			highlightDino.Add(dino);

			yield return null;
		}

		if(highlightDinoIDs.Count > 0) {
			highlightReelBG = prepareDinoHighlightReel();
		}

		SystemDialog.hideConnectingSplash();

		this.totem = totem;
		Transform avatar = totem.Find("Avatar");
		Vector3 totemOriginPos = totem.position;

		cameraCtrl.stop();
		Vector3 newCameraPos = new Vector3(totem.transform.position.x + 1f, cameraCtrl.transform.position.y, cameraCtrl.transform.position.z);
		// Pan time is the distance divided by 30, with a minimum of 0.3s. From camera x 40 to
		// totem x 0, the target x is 1, the distance is 39, and eta is 1.3s.
		float eta = Mathf.Abs(cameraCtrl.transform.position.x - newCameraPos.x)/30f;
		if(eta < 0.3f) eta = 0.3f;
		yield return StartCoroutine(AnimationManager.smoothMove(cameraCtrl.transform, newCameraPos, Vector3.one, eta, 0.1f));

		GameObject coin = ((Transform)Instantiate(Resources.Load<Transform>("Animations/Gachapon/Coin"), totemOriginPos + new Vector3(-0.5f, 6.2f, -8.6f), Quaternion.identity)).gameObject;
		coin.transform.parent = transform;
		coin.GetComponent<GachaponCoin>().initialize(resourceType, totemOriginPos + new Vector3(-0.5f, 3f, -8.6f));

		// Swaps which child carries an active collider for the duration of the show; the end of
		// play swaps them back.
		totem.Find("SLGTotem(Clone)").GetComponent<Collider2D>().enabled = false;
		totem.Find("Glow").GetComponent<Collider2D>().enabled = true;

		totem.position += Vector3.forward*-8.5f;
		StartCoroutine(cameraCtrl.fadeTo(new Color(0f,0f,0f,0.7f)));
		StartCoroutine(AnimationManager.smoothMove(coin.transform, totemOriginPos + new Vector3(-0.5f, 3f, -8.6f), Vector3.one, 0.8f, 0.3f));
		// Only the totem move is awaited; the coin move started above runs alongside it with the
		// same 0.8 duration.
		yield return StartCoroutine(AnimationManager.smoothMove(totem.transform, totemOriginPos + new Vector3(1.3f, -0.6f, -8.5f), new Vector3(1f, 1f, 1f), 0.8f, 0.3f));

		GameObject arrow = ((Transform)Instantiate(Resources.Load<Transform>("Animations/Gachapon/Arrow"), totemOriginPos + new Vector3(0.75f, 3f, -8.6f), Quaternion.identity)).gameObject;
		arrow.transform.parent = transform;
		arrow.GetComponent<SkeletonAnimation>().skeleton.a = 0f;
		arrow.GetComponent<BlessingAnim>().initialize(null);

		insertCoin.reset();
		Vector3 coinPos;
		// coinPos is sampled every frame, so the insert effect appears where the coin is on the
		// frame the trigger is seen.
		while(true) {
			coinPos = coin.transform.position;
			if(insertCoin.isOn()) {
				SFXspeaker.play(gameObject, "cachapon_coin", 0.8f);
				break;
			}
			yield return null;
		}

		Destroy(arrow);
		GameObject coinInsertEffect = ((Transform)Instantiate(Resources.Load<Transform>("Animations/Gachapon/CoinInsertEffect"), coinPos, Quaternion.identity)).gameObject;
		yield return new WaitForSeconds(0.75f);

		Destroy(coinInsertEffect);
		totem.Find("Glow").GetComponent<TotemGlow>().endGlow();

		// This buzz lasts through the zoom. Afterwards it is replaced by one with larger last two
		// arguments, and that one runs until the end of play.
		BuzzEffect buzzer = avatar.gameObject.AddComponent<BuzzEffect>().begin(-1f, 19f, 17f, 0.02f, 0.01f);

		SFXspeaker.play(gameObject, "cachapon_light", 0.8f);
		yield return StartCoroutine(AnimationManager.smoothMove(totem, totemOriginPos + new Vector3(0.1f, -4.5f, -8.5f), new Vector3(1.4f, 1.4f, 1f), 1.5f, 0.3f));

		buzzer.reset();
		Destroy(buzzer);
		buzzer = avatar.gameObject.AddComponent<BuzzEffect>().begin(-1f, 19f, 17f, 0.03f, 0.02f);
		// GachaponBeam.initialize picks the beam colour from resourceType and returns the beam's
		// GameObject. Parenting it to the avatar makes it follow the avatar.
		GameObject beam = ((Transform)Instantiate(Resources.Load<Transform>("Animations/Gachapon/Beam"), totem.Find("BeamStart").position, Quaternion.identity)).GetComponent<GachaponBeam>().initialize(resourceType);
		beam.transform.parent = avatar;
		yield return new WaitForSeconds(1.2f);
		
		List<Vector3> eggPos = new List<Vector3>();
		Vector3 screenCenter = Camera.main.transform.position;
		// Works out rows of up to five eggs. For 5 gifts, floor(4.9/5)+1 gives 1 row; for 6,
		// floor(5.9/5)+1 gives 2; for 0 it gives 0 rows.
		int rowCnt = Mathf.FloorToInt((giftArray.Length-0.1f)/5f) + 1;
		// yMin is the top row's y. The rows sit 1.6 apart and are centred on the camera, so 2 rows
		// land at +0.8 and -0.8.
		float yMin = screenCenter.y + (rowCnt-1) / 2f * 1.6f;
		for(int j=0; j<rowCnt; j++) {
			// The last row holds the remainder and is centred on its own. With 7 gifts, row 0
			// starts at x-3.2 and row 1 (2 eggs) starts at x-0.8.
			int colCnt = giftArray.Length - j*5;
			if(colCnt > 5) colCnt = 5;
			float xMin = screenCenter.x - (colCnt-1) / 2f * 1.6f;
			for(int i=0; i<colCnt; i++) {
				Vector3 pos = new Vector3(xMin + i*1.6f, yMin - j*1.6f, -9.65f);
				eggPos.Add(pos);
			}
		}

		List<Transform> eggs = new List<Transform>();
		for(int i=0; i<giftArray.Length; i++) {
			// Every egg launches from the same point above the totem, 0.2s after the one before.
			Transform egg = Instantiate(Resources.Load<Transform>("Animations/Gachapon/Egg"), totemOriginPos + new Vector3(1.3f, 6.2f, -8.65f), Quaternion.identity) as Transform;
			ItemDisplay eggItem = egg.transform.Find("ItemDisplay").GetComponent<ItemDisplay>();
			eggItem.transform.Find("NameLabel").GetComponent<TextMeshEx>().setText(dbManager.getItemName(giftArray[i].type));
			eggItem.initialize(true, false);
			eggItem.setItem(giftArray[i]);
			eggs.Add(egg);
			egg.gameObject.AddComponent<SpinEffect>().begin(0.7f, 1542.8572f);
			StartCoroutine(AnimationManager.smoothMove(egg, eggPos[i], Vector3.one, 0.6f, 0.6f));
			SFXspeaker.play(gameObject, "cachapon_jump", 0.5f);
			yield return new WaitForSeconds(0.2f);
		}

		yield return new WaitForSeconds(0.4f);
		for(int i=0; i<giftArray.Length; i++) {
			yield return StartCoroutine(crackEggAnim(eggs[i]));
			// dinoID is an index into highlightDino, found through the parallel highlightDinoIDs
			// list, not a dino ID. The book entry is set before the reel, and the preloaded dino
			// is destroyed after it.
			if(isHighlighted[i]) {
				int dinoID = highlightDinoIDs.FindIndex(x => x == giftArray[i].type);
				dbManager.dinoBookList[giftArray[i].type-2000] = true;
				yield return StartCoroutine(dinoHighlightReel(giftArray[i].type-2000, highlightDino[dinoID], new Vector3(0f, -100f, 0f), true));
				Destroy(highlightDino[dinoID].gameObject);
			} else {
				yield return new WaitForSeconds(0.2f);
			}
		}

		// Input.GetMouseButton is true while the button is held, so a press that is still down
		// from a reel's own wait ends this wait straight away.
		while(true) {
			if(Input.GetMouseButton(0)) break;
			yield return null;
		}

		
		// Puts the totem back to its position, scale and colliders from before the show.
		totem.position = totemOriginPos;
		totem.localScale = Vector3.one;
		totem.Find("SLGTotem(Clone)").GetComponent<Collider2D>().enabled = true;
		totem.Find("Glow").GetComponent<Collider2D>().enabled = false;

		buzzer.reset();
		Destroy(buzzer);
		Destroy(beam);
		for(int i=0; i<eggs.Count; i++) Destroy(eggs[i].gameObject);
		StartCoroutine(cameraCtrl.fadeIn());
	}

	/// <summary>
	/// Plays the splash once, then awaits a 0.2s smoothMove of the ItemDisplay to its current
	/// localPosition at scale one. The bounce is then left running; this routine does not wait for
	/// it.
	/// </summary>
	IEnumerator crackEggAnim(Transform egg) {
		egg.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "egg_splash", false);

		Transform itemIcon = egg.Find("ItemDisplay");
		SFXspeaker.play(gameObject, "cachapon_open1", 0.5f);
		yield return StartCoroutine(AnimationManager.smoothMove(itemIcon, itemIcon.localPosition, Vector3.one, 0.2f, 0.5f));
		itemIcon.gameObject.AddComponent<BouncyEffect>().begin(0.4f, 2.5f, 2.5f, 0.1f, -0.1f);
	}

	/// <summary>
	/// Shows a reel for one dino outside play. It loads the dino, makes sure the background exists,
	/// and runs the main reel at the camera's current position, so the origin argument does not
	/// affect placement. The dino is destroyed once the reel returns.
	/// </summary>
	public IEnumerator dinoHighlightReel(int dinoStaticID, Vector3 origin, bool showCollection) {
		GameObject dinoObj = null;
		yield return StartCoroutine(AssetBundleResources.createDinoObject(dbManager.dinoSettings[dinoStaticID].defaultSkinId.ToString("00000"), new Vector3(20f, -120f, -9.5f), Quaternion.identity, obj => dinoObj = obj));
		
		Transform dino = dinoObj.transform;
		dino.gameObject.AddComponent<GachaponDino>().initialize();

		prepareDinoHighlightReel();
		SystemDialog.hideConnectingSplash();
		yield return StartCoroutine(dinoHighlightReel(dinoStaticID, dino, cameraCtrl.transform.position, showCollection));
		
		Destroy(dino.gameObject);
	}

	/// <summary>
	/// Places the background at origin, locks the camera's mouse boundary to a zero-size rect
	/// there, and animates the dino, stars, name, ID and, when showCollection is set, the
	/// collection panel. It then waits for a mouse press and restores the saved camera boundary and
	/// position.
	/// </summary>
	public IEnumerator dinoHighlightReel(int dinoStaticID, Transform dino, Vector3 origin, bool showCollection) {
		if(highlightReelBG == null) {
			highlightReelBG = (Instantiate(Resources.Load<Transform>("Animations/Gachapon/HighlightReelBackground"), origin, Quaternion.identity) as Transform).GetComponent<GachaponBackground>();
		} else {
			highlightReelBG.transform.position = origin;
		}

		Vector3 cameraPos = cameraCtrl.transform.position;
		Rect curBoundary = new Rect(cameraCtrl.mouseBoundary);
		cameraCtrl.mouseBoundary = new Rect(origin.x, origin.y, 0,0);

		highlightReelBG.begin();

		yield return new WaitForSeconds(0.2f);
		
		SFXspeaker.play(gameObject, "dinofirstget", 0.5f);
		dino.GetComponent<GachaponDino>().begin(origin);
		// dinoZooType 3 switches to the "_village" variants of the idle and victory animations.
		if(dbManager.dinoSettings[dinoStaticID].dinoZooType == 3) dino.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
		else dino.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle", true);
		
		yield return new WaitForSeconds(0.3f);

		int starCnt = dbManager.dinoSettings[dinoStaticID].starLevel;
		// Spaces the stars 1.2 apart, centred on origin.x. With 3 stars, starX is origin.x-1.2 and
		// the stars land at -1.2, 0 and +1.2.
		float starX = origin.x - (starCnt*0.5f-0.5f)*1.2f;
		Transform starPrefab = Resources.Load<Transform>("Animations/Gachapon/Star");
		List<Transform> stars = new List<Transform>();
		for(int i=0; i<starCnt; i++) {
			Transform star = Instantiate(starPrefab, new Vector3(origin.x, origin.y+0.4f, -9.6f), Quaternion.identity) as Transform;
			star.localScale = new Vector3(0.1f, 0.1f, 1f);
			stars.Add(star);
			StartCoroutine(AnimationManager.smoothMove(star, new Vector3(starX + i*1.2f, origin.y+2.2f, -9.67f), Vector3.one, 0.5f, 0.3f));
			yield return new WaitForSeconds(0.1f);
		}

		Transform dinoName = Instantiate(Resources.Load<Transform>("Animations/Gachapon/DinoName"), new Vector3(origin.x, origin.y - 0.4f, -9.6f), Quaternion.identity) as Transform;
		dinoName.GetComponent<TextMeshEx>().setText(dbManager.localeString("dinos", dinoStaticID, "name"));
		dinoName.localScale = new Vector3(0.001f, 0.001f, 1f);
		StartCoroutine(AnimationManager.smoothMove(dinoName, new Vector3(origin.x, origin.y - 2.2f, -9.67f), new Vector3(0.05f, 0.05f,1f), 0.5f, 0.3f));
		yield return new WaitForSeconds(0.1f);

		Transform dinoID = Instantiate(Resources.Load<Transform>("Animations/Gachapon/DinoID"), new Vector3(origin.x, origin.y - 0.4f, -9.6f), Quaternion.identity) as Transform;
		// Pads to three digits, so 7 gives "NO.007".
		dinoID.GetComponent<TextMeshEx>().setText("NO."+dinoStaticID.ToString("000"));
		dinoID.localScale = new Vector3(0.001f, 0.001f, 1f);
		StartCoroutine(AnimationManager.smoothMove(dinoID, new Vector3(origin.x, origin.y - 1.7f, -9.67f), new Vector3(0.05f, 0.05f,1f), 0.5f, 0.3f));
		yield return new WaitForSeconds(0.1f);

		Transform collection = null;
        // The 0.15s pause plus the 0.5 passed to smoothMove matches the 0.65s wait in the other
        // branch, which keeps the timing the same.
        if(showCollection) {
            yield return new WaitForSeconds(0.15f);
            collection = Instantiate(Resources.Load<Transform>("Animations/Gachapon/GachaponCollection"), new Vector3(0f,0f,60f), Quaternion.identity) as Transform;
            collection.GetComponent<GachaponCollection>().initialize();
            collection.position = new Vector3(origin.x, origin.y - 0.4f, -9.6f);
            collection.localScale = new Vector3(0.001f, 0.001f, 1f);
            yield return StartCoroutine(AnimationManager.smoothMove(collection, new Vector3(origin.x, origin.y - 2.7f, -9.67f), Vector3.one, 0.5f, 0.3f));
		} else yield return new WaitForSeconds(0.65f);


		if(dbManager.dinoSettings[dinoStaticID].dinoZooType == 3) {
			dino.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "victory_village", false);
			dino.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "idle_village", true, -0.1f);
		} else {
			dino.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "victory", false);
			dino.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "idle", true, -0.1f);
		}
		// Holds for at least 2s before a mouse press can end the reel.
		yield return new WaitForSeconds(2f);

		while(true) {
			if(Input.GetMouseButton(0)) break;
			yield return null;
		}

		// Removes any ShakeEffect left on the camera before the camera moves back.
		ShakeEffect effect = cameraCtrl.GetComponent<ShakeEffect>();
		if(effect != null) {
			effect.reset();
			Destroy(effect);
		}

		cameraCtrl.mouseBoundary = curBoundary;
		cameraCtrl.moveTo(cameraPos, true);

		// Returns the background to z 50, where prepareDinoHighlightReel also creates it.
		highlightReelBG.transform.position = new Vector3(0f, 0f, 50f);
		highlightReelBG.end();
		
		for(int i=0; i<stars.Count; i++) Destroy(stars[i].gameObject);
		Destroy(dinoName.gameObject);
		Destroy(dinoID.gameObject);
		if(collection != null) Destroy(collection.gameObject);
	}
	
	/// <summary>
	/// Creates the background only once and returns it. play calls this early so the first reel
	/// does not have to instantiate it.
	/// </summary>
	public GachaponBackground prepareDinoHighlightReel() {
		if(highlightReelBG == null) {
			highlightReelBG = (Instantiate(Resources.Load<Transform>("Animations/Gachapon/HighlightReelBackground"), new Vector3(0f, 0f, 50f), Quaternion.identity) as Transform).GetComponent<GachaponBackground>();
		}
		return highlightReelBG;
	}
}

/*
 * Plays a dino's level-up sequence as one coroutine. Tribute icons orbit the screen center and
 * spiral in, lightning balls and a god-light flash fire, then the XP bar fills while "level up"
 * and "soul level up" hints pop and the dino grows. initialize must run before play, because play
 * relies on the manager references, prefabs and XP bar it creates. destroy removes that XP bar.
 * play pulls the dino forward and darkens the screen, gets the new experience from Dino.gainExp,
 * and runs xpbarAnim alongside itself. It then waits up to 60 seconds or for a mouse press before
 * returning the dino to its start and fading the camera back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DinoLevelingAnimation : MonoBehaviour
{
	private DatabaseManager dbManager;
	private ZooManager zooManager;
	private CameraControl cameraCtrl;
    private Transform tributePrefab;
    private Transform lightingBallPrefab;
    private Transform levelupHint;
    private Transform soulLvHint;
	private HealthBar xpbar;

	private Dino targetDino;

    public void initialize()
	{
        dbManager = DatabaseManager.getRuntime();
		zooManager = GameObject.Find("Managers").GetComponent<ZooManager>();
		cameraCtrl = CameraControl.getRuntime();
        tributePrefab = Resources.Load<Transform>("Animations/DinoLeveling/LevelingTributeAnimation");
        lightingBallPrefab = Resources.Load<Transform>("Animations/DinoLeveling/lightningBallBase");

        // The XP bar is created once and parked at z 50. play moves it back there when finished,
        // and it stays hidden until xpbarAnim shows it.
        xpbar = (Instantiate(Resources.Load<Transform>("Animations/DinoLeveling/XPbar"), new Vector3(0, 0, 50), Quaternion.identity) as Transform).GetComponent<HealthBar>();
        xpbar.transform.Find("Level").GetComponent<ImageFloatText>().init(0, "Animations/DinoLeveling/Textures/LV_Number_Ward");
        xpbar.initialize(1);
        xpbar.hide();
	}

    public void destroy()
    {
		if (xpbar != null) Destroy(xpbar.gameObject);
    }

    /// <summary>
    /// Creates one tribute per entry of tributeDinoInfo. Each tribute's start angle is i * step +
    /// 90 degrees, so 3 tributes get step 120 and start at 90, 210 and 330.
    /// </summary>
    public IEnumerator play(int targetDinoID, DinoDynamicInfoObject[] tributeDinoInfo, int expGain, int soulExpGain)
    {
        LevelingTributeAnimation[] tributes = new LevelingTributeAnimation[tributeDinoInfo.Length];
        float step = 360f / tributes.Length;
        //Initialize
        for (int i = 0; i < tributes.Length; i++) {
            Transform t = Instantiate(tributePrefab);
            tributes[i] = t.GetComponent<LevelingTributeAnimation>();
            tributes[i].initialize();
        }

        SystemDialog.hideConnectingSplash();

        //Target dino animation
        targetDino = zooManager.zoos.Find(x => x.dino != null && x.dino.id == targetDinoID).dino;
        // The original position is kept so the dino can be put back at the end; the soul-level
        // shift below also adjusts it.
        Vector3 targetDinoOriginPos = targetDino.transform.position;
        targetDino.transform.position = new Vector3(targetDinoOriginPos.x, targetDinoOriginPos.y, -9.65f);

        // The fade is not awaited, so it runs while the dino slides into place.
        StartCoroutine(cameraCtrl.fadeTo(new Color(0, 0, 0, 0.7f)));

        yield return StartCoroutine(AnimationManager.smoothMove(targetDino.transform, new Vector3(targetDinoOriginPos.x, 0.3f, -9.65f), targetDino.transform.localScale, 0.8f, 0.3f));

        // Every effect below is placed relative to the camera's x and y, not the dino's.
        Vector2 screenCenter = new Vector2(cameraCtrl.transform.position.x, cameraCtrl.transform.position.y);
        SFXspeaker.play(targetDino.gameObject, "dino_lvup_1", 0.5f);

        //Tribute death scream
        for (int i = 0; i < tributes.Length; i++) {
            tributes[i].transform.position = new Vector3(screenCenter.x, screenCenter.y, -9.67f);
            // Passing i makes tribute i orbit i * 0.8 seconds longer, the same 0.8 s spacing the
            // lightning balls use below.
            tributes[i].begin(tributeDinoInfo[i].curSkin, i * step + 90, i);
        }
        yield return new WaitForSeconds(1.5f);

        // Fires one ball fewer than there are tributes, for example 2 balls for 3 tributes, each
        // 0.8 s apart.
        for (int i = 0; i < tributes.Length - 1; i++) {
            Instantiate(lightingBallPrefab, new Vector3(screenCenter.x, screenCenter.y, -9.7f), Quaternion.identity);
            yield return new WaitForSeconds(0.8f);
        }

        // - flash
        (Instantiate(Resources.Load<Transform>("Animations/DinoLeveling/DinoLevelingGodlight"), new Vector3(screenCenter.x, screenCenter.y, 0), Quaternion.identity) as Transform).GetComponent<DinoLevelingGodlight>().begin();
        // Together with the next wait, this gives 1.2 s between the flash and the experience gain.
        yield return new WaitForSeconds(0.3f);

        yield return new WaitForSeconds(0.9f);

        //Exp gain animation
        DinoDynamicInfoObject dio = dbManager.tribeInfo.dinos.Find(x => x.id == targetDinoID);
        // dio holds the dino's stored data before the gain and newDinoInfo the result. Comparing
        // their level and soulLevel below decides which hints play.
        DinoDynamicInfoObject newDinoInfo = Dino.gainExp(dio, dbManager.dinoSettings[dio.staticDataID], dbManager, expGain, soulExpGain);

        xpbar.transform.position = new Vector3(screenCenter.x, screenCenter.y - 2.2f, -9.65f);
        // xpbarAnim is not awaited. play goes on after 0.5 s while the bar keeps filling through
        // any extra levels.
        StartCoroutine(xpbarAnim(dio, newDinoInfo));
        yield return new WaitForSeconds(0.5f);

        if (dio.level < newDinoInfo.level) {
            // - "Level up" pop
            levelupHint = Instantiate(Resources.Load<Transform>("Animations/DinoLeveling/LevelupHint"), new Vector3(screenCenter.x, screenCenter.y + 1, -9.6f), Quaternion.identity) as Transform;
			levelupHint.localScale = new Vector3(0.001f, 0.001f, 1);
            StartCoroutine(AnimationManager.smoothMove(levelupHint, new Vector3(screenCenter.x, screenCenter.y + 1.8f, -9.67f), Vector3.one, 0.3f, 0.3f));

			yield return new WaitForSeconds(0.5f);

            // - Reset dino stamina
			dio.staminaBase = dbManager.dinoMaxStamina;
            dio.startHealingTime = DatabaseManager.now;
        }

        if (dio.soulLevel < newDinoInfo.soulLevel) {
            // - "Soul level up" pop
            soulLvHint = Instantiate(Resources.Load<Transform>("Animations/DinoLeveling/SoulLvHint"), new Vector3(screenCenter.x, screenCenter.y + 1, -9.6f), Quaternion.identity) as Transform;
            soulLvHint.localScale = new Vector3(0.001f, 0.001f, 1);
            // When both levels rose, the level hint is pushed up to 2.6 so the soul hint can take
            // its place at 1.8.
            if (levelupHint != null) {
                StartCoroutine(AnimationManager.smoothMove(levelupHint, new Vector3(screenCenter.x, screenCenter.y + 2.6f, -9.67f), Vector3.one, 0.6f, 0.3f));
                yield return new WaitForSeconds(0.5f);
            }

            StartCoroutine(AnimationManager.smoothMove(soulLvHint, new Vector3(screenCenter.x, screenCenter.y + 1.8f, -9.67f), Vector3.one, 0.5f, 0.3f));
            
            yield return new WaitForSeconds(0.7f);

            //soulLevel grow
            float oldScale = Dino.size[dio.soulLevel];
            float newScale = Dino.size[newDinoInfo.soulLevel];
            // Measures the dino's center at the new scale, then restores the old scale so
            // smoothMove can animate the growth. If growing moves the center 0.3 to the right, the
            // dino is shifted 0.3 to the left to keep it centered.
            Vector3 originCenter = DinoUIDisplay.getDinoCenter(targetDino);
            targetDino.transform.localScale = new Vector3(newScale, newScale, 1);
            Vector3 newCenter = DinoUIDisplay.getDinoCenter(targetDino);
            float shiftX = newCenter.x - originCenter.x;
            targetDino.transform.localScale = new Vector3(oldScale, oldScale, 1);
            yield return StartCoroutine(AnimationManager.smoothMove(targetDino.transform, targetDino.transform.position + Vector3.left * shiftX
                , new Vector3(newScale, newScale, 1), 0.2f, 0.5f));

            // The stored origin takes the same shift, so the dino returns to a spot consistent
            // with its new size.
            targetDinoOriginPos += Vector3.left * shiftX;

            targetDino.gameObject.AddComponent<BouncyEffect>().begin(0.8f, 1.5f, 1.5f, newScale * 0.15f, newScale * 0.15f);
			
            yield return new WaitForSeconds(0.8f);
        }

        //Target dino "victory" animation.
        if (targetDino.dinoZooType == (int)Constant.Dinos.DINO_TYPE.MUTATION) {
            targetDino.sAnim.state.SetAnimation(0, "victory_village", false);
            targetDino.sAnim.state.AddAnimation(0, "idle_village", true, -0.1f);
        } else {
            targetDino.sAnim.state.SetAnimation(0, "victory", false);
            targetDino.sAnim.state.AddAnimation(0, "idle", true, -0.1f);
        }

        // The scene holds until 60 seconds pass or the left mouse button is down.
        float timer = 60;
        while (true) {
            timer -= Time.deltaTime;
            if (timer < 0) break;
            if (Input.GetMouseButton(0)) break;
            yield return null;
        }

        // The hints are nulled after destruction so the next play does not find a stale
        // levelupHint in its soul-level branch.
        if (levelupHint != null)
        {
            Destroy(levelupHint.gameObject);
            levelupHint = null;
        }
        if (soulLvHint != null)
        {
            Destroy(soulLvHint.gameObject);
            soulLvHint = null;
        }

        xpbar.transform.position = new Vector3(0, 0, 50);
        xpbar.hide();

        // The slide back is not awaited, but the fade is. After the fade the position is snapped
        // exactly to the origin, which also restores the original z.
        StartCoroutine(AnimationManager.smoothMove(targetDino.transform, new Vector3(targetDinoOriginPos.x, targetDinoOriginPos.y, -9.65f), targetDino.transform.localScale, 0.4f, 0.3f));

		yield return StartCoroutine(cameraCtrl.fadeIn());
        targetDino.transform.position = targetDinoOriginPos;
    }

    /// <summary>
    /// Starts the bar at the old fraction, or full at max level. Each gained level fills the bar,
    /// resets it to 0, bumps the label and enlarges it. The first fill is timed by the remaining
    /// fraction: exp 30 of 100 gives (1 - 0.3) * 0.5 + 0.05 = 0.4 s, and later fills take 0.5 s
    /// each. It ends at the new fraction, or full at max level.
    /// </summary>
    private IEnumerator xpbarAnim(DinoDynamicInfoObject expDataBefore, DinoDynamicInfoObject expDataAfter)
    {
        int maxExp = Dino.getMaxExp(expDataBefore, dbManager.dinoSettings[expDataBefore.staticDataID]);

        bool isMaxLv = expDataBefore.level >= dbManager.dinoSettings[expDataBefore.staticDataID].maxLevel;
		xpbar.setHPimmed ( isMaxLv ? 1 : (float)expDataBefore.exp / maxExp);

        xpbar.show();

        int levelCnt = expDataBefore.level;
        ImageFloatText levelText = xpbar.transform.Find("Level").GetComponent<ImageFloatText>();
        // y and s are the label's base height and scale. Each level adds 0.05 to both, with a
        // brief 1.2x pulse.
        float y = 0.4f;
        float s = 0.7f;
        levelText.setTextInt(levelCnt, Element.none, enumElementRelation.None);
        levelText.transform.localPosition = new Vector3(3, y, 0);
        levelText.transform.localScale = new Vector3(s, s, 1);

        if (levelCnt < expDataAfter.level)
        {
            xpbar.setHP(1);
            yield return new WaitForSeconds((1 - (float)expDataBefore.exp / maxExp) * 0.5f + 0.05f);
			xpbar.setHPimmed(0);
            levelCnt++;
            levelText.setTextInt(levelCnt, Element.none, enumElementRelation.None);
            y += 0.05f;
            s += 0.05f;
            levelText.transform.localPosition = new Vector3(3, y * 1.2f, 0);
            levelText.transform.localScale = new Vector3(s * 1.2f, s * 1.2f, 1);
            yield return new WaitForSeconds(0.05f);
            levelText.transform.localPosition = new Vector3(3, y, 0);
            levelText.transform.localScale = new Vector3(s, s, 1);
        }

        while (levelCnt < expDataAfter.level)
        {
            xpbar.setHP(1);
            yield return new WaitForSeconds(0.5f);
			xpbar.setHPimmed(0);
            levelCnt++;
            levelText.setTextInt(levelCnt, Element.none, enumElementRelation.None);
            y += 0.05f;
            s += 0.05f;
            levelText.transform.localPosition = new Vector3(3, y * 1.2f, 0);
            levelText.transform.localScale = new Vector3(s * 1.2f, s * 1.2f, 1);
            yield return new WaitForSeconds(0.05f);
            levelText.transform.localPosition = new Vector3(3, y, 0);
            levelText.transform.localScale = new Vector3(s, s, 1);
        }

        isMaxLv = expDataAfter.level >= dbManager.dinoSettings[expDataAfter.staticDataID].maxLevel;
        xpbar.setHP(isMaxLv ? 1 : (float)expDataAfter.exp / Dino.getMaxExp(expDataAfter, dbManager.dinoSettings[expDataAfter.staticDataID]));

        yield break;
    }
}

/*
 * Plays the evolution cutscene for a dino housed in a zoo. It builds a new dino object for the
 * evolved form, then orbits one icon per required relic around the old dino while the main light
 * pulses with the first icon's blinker. It then hands the new dino to the gachapon highlight reel,
 * slides it into the zoo and swaps it in for the old one. initialize must have cached the
 * managers, camera and item prefab before play runs.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class DinoEvolutingAnimation : MonoBehaviour {
    private DatabaseManager dbManager;
    private AnimationManager animManager;
    private ZooManager zooManager;
    private CameraControl cameraCtrl;
    private Transform evoItemPrefab;
    
    public void initialize() {
        dbManager = DatabaseManager.getRuntime();
        animManager = GetComponent<AnimationManager>();
        zooManager = GameObject.Find("Managers").GetComponent<ZooManager>();
        cameraCtrl = CameraControl.getRuntime();
        evoItemPrefab = Resources.Load<Transform>("Animations/DinoEvoluting/EvoItemAnimation");
    }

    public void destroy() {

    }

    /// <summary>
    /// Requires a zoo holding a dino with targetDinoID, and at least one relic in the next star
    /// level's requirements, because targetZoo.dino and evoItems[0] are read without checks.
    /// </summary>
    public IEnumerator play(int targetDinoID, bool newCollected) {
        // Get target Dino and set next level details
        Zoo targetZoo = zooManager.zoos.Find(x => x.dino != null && x.dino.id == targetDinoID);
        Dino targetDino = targetZoo.dino;
        // Switches the dino's dynamic data to the evolved form's static data id before the new
        // object is initialized from that data.
        targetDino.dynamicData.staticDataID = targetDino.evoID;
        
        // Prepare evolving pedestal
        GameObject dinoObj = null;
        Vector3 position = new Vector3(20.0f, -120.0f, -9.5f);
        // A dino wearing its default skin takes the default skin from dinoSettings for
        // staticDataID and records it as curSkin; any other skin is kept. Skin ids are zero-padded
        // to five digits, so 42 becomes 00042.
        if (targetDino.curSkin == targetDino.staticData.defaultSkinId) {
            yield return StartCoroutine(AssetBundleResources.createDinoObject(
                dbManager.dinoSettings[targetDino.staticDataID].defaultSkinId.ToString("00000"), position, Quaternion.identity, obj => dinoObj = obj));
            targetDino.dynamicData.curSkin = dbManager.dinoSettings[targetDino.staticDataID].defaultSkinId;
        } else
            yield return StartCoroutine(AssetBundleResources.createDinoObject(targetDino.curSkin.ToString("00000"), position, Quaternion.identity, obj => dinoObj = obj));
        // dinoObj is set by the callback; waiting on the coroutine above makes sure the callback
        // has run before this line.
        Transform dino = dinoObj.transform;
        dino.GetComponent<Dino>().initialize(dbManager.tribeInfo, targetDino.dynamicData, dbManager.guildSummary);
        dino.gameObject.AddComponent<GachaponDino>().initialize();

        // Get evolve requirement
        DinoEvoluteRequirement requirements = dbManager.dinoEvoluteRequirements[targetDino.starLevel + 1];

        // Setup animaiton EVO item icons order
        List<DatabaseManager.ItemType> itemTypes = new List<DatabaseManager.ItemType>();
        for (int i = 0; i < (int)EvoluteItemType.enumMax; i++) {
            // Assumes the relic ItemType values follow boneRelic in the same order as
            // EvoluteItemType.
            if (requirements.relics[i] != 0)
                itemTypes.Add(DatabaseManager.ItemType.boneRelic + i);
        }

        // Prepare EVO items animation
        List<EvoItemAnimation> evoItems = new List<EvoItemAnimation>();
        List<float> startAngles = new List<float>();
        // Icons are spaced evenly starting from the top: with three relics step is 120, giving
        // start angles 90, 210 and 330.
        float step = 360.0f / itemTypes.Count;
        for (int i = 0; i < itemTypes.Count; i++) {
            evoItems.Add((Instantiate(evoItemPrefab, new Vector3(0.0f, 0.0f, 50.0f), Quaternion.identity) as Transform).GetComponent<EvoItemAnimation>());
            evoItems[i].initialize();
            startAngles.Add(90 + step * i);
        }
        animManager.gachaponAnim.prepareDinoHighlightReel();

        // Prepare animation
        SystemDialog.hideConnectingSplash();
        Vector3 targetDinoOriginPos = targetDino.transform.position;
        targetDino.transform.position = new Vector3(targetDinoOriginPos.x, targetDinoOriginPos.y, -9.65f);
        StartCoroutine(cameraCtrl.fadeTo(new Color(0.0f, 0.0f, 0.0f, 0.7f)));
        yield return StartCoroutine(AnimationManager.smoothMove(
            targetDino.transform, new Vector3(targetDinoOriginPos.x, 0.3f, -9.65f), targetDino.transform.localScale, 0.8f, 0.3f));
        Light mainLight = GameObject.Find("CameraPivot/MainCamera/MainLight").GetComponent<Light>();
        float originIntensity = mainLight.intensity;

        // Play EVO items animation
        Vector3 center = new Vector3(cameraCtrl.transform.position.x, cameraCtrl.transform.position.y, targetDino.transform.position.z - 0.02f);
        for (int i = 0; i < evoItems.Count; i++) {
            evoItems[i].transform.position = center;
            evoItems[i].begin(itemTypes[i], startAngles[i]);
        }
        yield return new WaitForSeconds(2.6f);
        SFXspeaker.play(targetDino.gameObject, "SE_DinoEvolution", 0.8f);
        float timer = 0.0f;
        while (timer < 2.5f) {
            // The blinker's alpha, in 0..1, moves the intensity between 0.1 below and 0.1 above
            // its original value for 2.5 s. By the end of the 2.6 s wait the icons have already
            // started blinking.
            mainLight.intensity = evoItems[0].blinker.color.a * 0.2f - 0.1f + originIntensity;
            timer += Time.deltaTime;
            yield return null;
        }
        mainLight.intensity = originIntensity;

        // Play EVO animation
        center = DinoUIDisplay.getDinoCenter(dino.GetComponent<Dino>());
        for (int i = 0; i < evoItems.Count; i++) {
            evoItems[i].transform.position = new Vector3(0.0f, 0.0f, 50.0f);
            targetDino.transform.position = new Vector3(0.0f, 0.0f, 50.0f);
        }
        yield return StartCoroutine(
            animManager.gachaponAnim.dinoHighlightReel(targetDino.evoID, dino, cameraCtrl.transform.position, newCollected));
        // Offsets the zoo position by the x of the center just computed, giving the point the new
        // dino slides to.
        center = targetZoo.transform.position - new Vector3(center.x, 0.0f, 0.0f);
        StartCoroutine(AnimationManager.smoothMove(
            dino.transform, new Vector3(center.x, center.y, -9.65f), dino.transform.localScale, 0.4f, 0.3f));
        yield return StartCoroutine(cameraCtrl.fadeIn());
        // After the fade the dino is snapped onto center and its components are swapped: SLGDino
        // is added, GachaponDino is removed and the zoo now refers to the new Dino.
        dino.transform.position = center;
        dino.gameObject.AddComponent<SLGDino>().initialize();
        targetZoo.dino = dino.GetComponent<Dino>();
        for (int i = 0; i < evoItems.Count; i++)
            Destroy(evoItems[i].gameObject);
        Destroy(targetDino.gameObject);
        Destroy(dino.GetComponent<GachaponDino>());
    }
}

/*
 * Plays the level-cap growth cutscene. The target dino is tinted and pulled forward under a dimmed
 * screen, then shown the consumed item. It plays a victory animation whose roar event restores its
 * color and spawns fragment and wave effects. Finally a hint shows the raised level cap until the
 * player clicks or a minute passes. targetDino is shared between play and onSpineEvent, and the
 * handler is subscribed only while play runs.
 */
using UnityEngine;

using System.Collections;

public class DinoGrowingAnimation : MonoBehaviour {
    private DatabaseManager dbManager;
    private ZooManager zooManager;
    private CameraControl cameraCtrl;
    private Transform growingFragment;
    private Transform growingWave;

    private Transform growingItemPrefab;
    private Transform growingFragmentPrefab;
    private Transform growingWavePrefab;

    private SpriteSheet itemGray;
    
    private Dino targetDino;

    public void initialize() {
        dbManager = DatabaseManager.getRuntime();
        zooManager = GameObject.Find("Managers").GetComponent<ZooManager>();
        cameraCtrl = CameraControl.getRuntime();
        growingItemPrefab = Resources.Load<Transform>("Animations/DinoGrowing/GrowingItemAnimation");
        growingFragmentPrefab = Resources.Load<Transform>("Animations/DinoGrowing/grow_fragment");
        growingWavePrefab = Resources.Load<Transform>("Animations/DinoGrowing/grow_wave");
        itemGray = new SpriteSheet("UI/MenuDialog/Textures/LevelUp_gray");
    }

    public void destroy() {

    }

    /// <summary>
    /// Requires a zoo holding a dino with targetDinoID; the tint set here stays until the roar
    /// event resets it.
    /// </summary>
    public IEnumerator play(int targetDinoID, int growingItemType) {
        SystemDialog.hideConnectingSplash();
        targetDino = zooManager.zoos.Find(x => x.dino != null && x.dino.id == targetDinoID).dino;
        targetDino.sAnim.skeleton.r = 0.4f;
        targetDino.sAnim.skeleton.g = 0.85f;
        targetDino.sAnim.skeleton.b = 1.0f;

        Vector3 targetDinoOriginPos = targetDino.transform.position;
        targetDino.transform.position = new Vector3(targetDinoOriginPos.x, targetDinoOriginPos.y, -9.65f);
        // The fade is not awaited, so the screen darkens to 70% black while the dino glides up.
        StartCoroutine(cameraCtrl.fadeTo(new Color(0.0f, 0.0f, 0.0f, 0.7f)));
        yield return StartCoroutine(AnimationManager.smoothMove(
            targetDino.transform, new Vector3(targetDinoOriginPos.x, 0.3f, -9.65f), targetDino.transform.localScale, 0.8f, 0.3f));
        GrowingItemAnimation growingItem = (Instantiate(growingItemPrefab,
            new Vector3(cameraCtrl.transform.position.x, cameraCtrl.transform.position.y, -9.67f), Quaternion.identity) as Transform).GetComponent<GrowingItemAnimation>();
        growingItem.initialize();
        // The gray sprite is looked up in the LevelUp_gray sheet by the ItemType name of
        // growingItemType.
        growingItem.begin(dbManager.getItemIcon(growingItemType), itemGray.get(((DatabaseManager.ItemType)growingItemType).ToString()));
        yield return new WaitForSeconds(2.0f);
        // Subscribed before the victory clip starts so its roar event is caught.
        targetDino.sAnim.state.Event += onSpineEvent;
        // Mutation-type dinos use the village variants of the clips; in both cases the idle clip
        // is queued to loop after victory.
        if (targetDino.dinoZooType == (int)Constant.Dinos.DINO_TYPE.MUTATION) {
            targetDino.sAnim.state.SetAnimation(0, "victory_village", false);
            targetDino.sAnim.state.AddAnimation(0, "idle_village", true, -0.1f);
        } else {
            targetDino.sAnim.state.SetAnimation(0, "victory", false);
            targetDino.sAnim.state.AddAnimation(0, "idle", true, -0.1f);
        }
        yield return new WaitForSeconds(1.2f);
        Transform maxLevel = Instantiate(Resources.Load<Transform>("Animations/DinoGrowing/MaxLevelHint"),
            new Vector3(cameraCtrl.transform.position.x, cameraCtrl.transform.position.y + 1.0f, -9.6f), Quaternion.identity) as Transform;
        maxLevel.Find("Level").GetComponent<ImageFloatText>().init(0, "Animations/DinoLeveling/Textures/LV_Number_Ward");
        // Shows the cap ten levels above curLevelCap, so 30 becomes 40.
        maxLevel.Find("Level").GetComponent<ImageFloatText>().setTextInt(targetDino.curLevelCap + 10, Element.none, enumElementRelation.None);
        // Starts nearly invisible; smoothMove grows it to full size while raising it from 1.0 to
        // 1.8 above the camera center in 0.3 s.
        maxLevel.localScale = new Vector3(0.001f, 0.001f, 1.0f);
        yield return StartCoroutine(AnimationManager.smoothMove(
            maxLevel, new Vector3(cameraCtrl.transform.position.x, cameraCtrl.transform.position.y + 1.8f, -9.67f), Vector3.one, 0.30f, 0.3f));
        float timer = 60.0f;
        while (true) {
            timer -= Time.deltaTime;
            // GetMouseButton is true while the button is held, so a button already down ends the
            // wait on the first frame it is checked.
            if (timer < 0.0f || Input.GetMouseButton(0)) {
                break;
            }
            yield return null;
        }
        Destroy(maxLevel.gameObject);
        StartCoroutine(AnimationManager.smoothMove(
            targetDino.transform, new Vector3(targetDinoOriginPos.x, targetDinoOriginPos.y, -9.65f), targetDino.transform.localScale, 0.4f, 0.3f));
        yield return StartCoroutine(cameraCtrl.fadeIn());
        // Snaps to the exact original position, including the original z, once the fade ends.
        targetDino.transform.position = targetDinoOriginPos;
        targetDino.sAnim.state.Event -= onSpineEvent;
        // The effects are null if the roar event never fired.
        if (growingFragment != null)
            Destroy(growingFragment.gameObject);
        if (growingWave != null)
            Destroy(growingWave.gameObject);
    }

    public void onSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
        // Only the roar event acts. It clears the tint and spawns the fragment and wave effects at
        // the camera's x and y, with the wave offset 0.01 along Vector3.back.
        if (e.ToString() == "roar") {
            targetDino.sAnim.skeleton.r = 1.0f;
            targetDino.sAnim.skeleton.g = 1.0f;
            targetDino.sAnim.skeleton.b = 1.0f;
            Vector3 position = cameraCtrl.transform.position;
            position.z = -9.66f;
            growingFragment = Instantiate(growingFragmentPrefab, position, Quaternion.identity) as Transform;
            growingWave = Instantiate(growingWavePrefab, position + Vector3.back * 0.01f, Quaternion.identity) as Transform;
        }
    }
}

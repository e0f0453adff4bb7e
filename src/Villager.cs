/*
 * A villager's visual avatar, built from People data. On initialize it clears old accessories and
 * has PeopleAtlasManager apply a country skin. Accessories are prefabs keyed by name, and alpha
 * and UI clipping changes are passed on to each of them. Clipping applies only to villagers made
 * for UI.
 */
using System.Collections.Generic;
using UnityEngine;

public class Villager : MonoBehaviour {

    public bool isForUI { get; private set; }

    public string name;
    public SLGpeople slgPeople;
    public SkeletonAnimation sAnim;

    public People data;

    public Dictionary<string, VillagerAccessory> accessories = new Dictionary<string, VillagerAccessory>();

    /// <summary>
    /// The clipping vector used for UI villagers until setCutoff replaces it.
    /// </summary>
    Vector4 cutoffArea = new Vector4(-1000f, -1000f, 2000f, 2000f);

    public void initialize(People data, int country, bool isForUI) {
        this.data = data;
        this.isForUI = isForUI;

        name = data.nickname;
        sAnim = GetComponent<SkeletonAnimation>();
        // Reinitializing destroys and forgets any earlier accessories before the new skin is
        // applied.
        foreach (VillagerAccessory a in accessories.Values) {
            a.destroy();
        }
        accessories.Clear();

        // apply skin
        PeopleAtlasManager atlasManager = DatabaseManager.getRuntime().gameObject.GetComponent<PeopleAtlasManager>();
        atlasManager.prepareAvatarSkin(this, country, isForUI);

        if (isForUI) {
            setCutoff(true, cutoffArea);
        }
    }

    #region basic properties
    public void setAlpha(float a) {
        sAnim.skeleton.A = a;
        foreach (VillagerAccessory v in accessories.Values) {
            v.setAlpha(a);
        }
    }

    public void setCutoff(bool _cutoff, Vector4 _cutoffArea) {
        // Non-UI villagers ignore the call and keep their stored area unchanged.
        if (!isForUI) {
            // do not set cutoff if not used in UI
            return;
        }
        cutoffArea = _cutoffArea;
        // A new block is built each call and set on the renderer in place of any earlier one.
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        block.SetVector("_ClippingArea", _cutoffArea);
        GetComponent<Renderer>().SetPropertyBlock(block);

        foreach (VillagerAccessory v in accessories.Values) {
            v.setCutoff(_cutoff, _cutoffArea);
        }
    }
    #endregion

    #region accessory
    public void attachAccessory(string name) {
        // A name acts as a unique key, so attaching the same accessory twice does nothing.
        if (accessories.ContainsKey(name)) {
            // accessory already attached
            return;
        }

        // UI villagers load the variant whose name ends in " (Cutoff)". A missing prefab logs a
        // warning and leaves nothing attached.
        Transform accessoryPrefab = Resources.Load<Transform>("People/" + name + (isForUI ? " (Cutoff)" : string.Empty));
        if (accessoryPrefab == null) {
            Debug.LogWarning("Villager: accessory " + name + " not found");
            return;
        }
        VillagerAccessory accessory = ((Transform)Instantiate(accessoryPrefab)).GetComponent<VillagerAccessory>();
        // It is stored before initialize runs, so a failing initialize still leaves the accessory
        // in the dictionary.
        accessories.Add(name, accessory);

        accessory.initialize(this);
    }

    public void detachAccessory(string name) {
        if (accessories.ContainsKey(name)) {
            accessories[name].destroy();
            accessories.Remove(name);
        }
    }

    public string attachRandomBackpack() {
        // normal backpck
        string selected = "Backpack_" + Random.Range(1, 3).ToString("00");
        attachAccessory(selected);
        return selected;
    }

    #endregion
}

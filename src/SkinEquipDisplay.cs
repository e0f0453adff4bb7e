/*
 * Shows one dino skin as a card: name and description labels, a theme emblem, and an animated dino
 * model that loads asynchronously and is scaled to fit either a normal or a large background.
 * initialize must run first, since it fetches the database manager that every later step reads.
 * setDino stores the skin, and only when the skin changes does updateInfo refresh the texts and
 * start the createDino coroutine, which replaces the model. show, hide and setCutoff keep the
 * loaded model's renderer and clipping area in step with the base icon. Update advances the
 * skeleton animation only while a model exists and the card is visible.
 */
using System.Collections;
using UnityEngine;

public class SkinEquipDisplay : UIIcon
{
    private DatabaseManager dbManager;
    private NPCatlasManager dinoAtlasManager;

    private Transform dino;
    private SkeletonFixedAnimation sAnim;

    public SpriteRenderer seriesIcon;
    public TextMeshEx nameLabel;
    public TextMeshEx descLabel;
    public UIIcon littleman;

    public Transform bgLarge;
    public Transform bgNormal;
    
    int curSkin;
    int dinoStaticID;
    Vector4 _cutoffArea;
    /// <summary>
    /// Each createDino run increments this counter. After every yield, a run whose token no longer
    /// matches destroys its object, so only the most recent skin request survives.
    /// </summary>
    int loadToken;

    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        dinoAtlasManager = dbManager.GetComponent<NPCatlasManager>();

        width = bgNormal.GetComponent<UIComponent>().width;
        height = bgNormal.GetComponent<UIComponent>().height;

        // Puts the small figure a third of the card width left of centre and slightly forward in
        // z. createDino later rescales this offset together with the dino.
        littleman.transform.localPosition = new Vector3(-width / 3, 0, -0.1f);

        hide();
    }

    void Update()
    {
        if (dino != null && !isHiding())
        {
            sAnim.Update(Time.deltaTime);
        }
    }

    public void setDino(int dinoStaticID, int curSkin)
    {
        // Only a changed skin id triggers a reload, so a call with the same skin and a different
        // dinoStaticID is ignored.
        if (this.curSkin != curSkin)
        {
            this.curSkin = curSkin;
            this.dinoStaticID = dinoStaticID;

            updateInfo();
        }
    }

    void updateInfo()
    {
        if (dino != null)
        {
            GameObject.Destroy(dino.gameObject);
            dino = null;
        }

        // A non-default skin uses the skin locale entries, keyed by a five-digit zero-padded id
        // (42 becomes "00042"). The default skin shows the dino's own name and an empty
        // description.
        if (curSkin != dbManager.dinoSettings[dinoStaticID].defaultSkinId)
        {
            nameLabel.setText(dbManager.localeString("dinoSkins", curSkin.ToString("00000"), "name"));
            descLabel.setText(dbManager.localeString("dinoSkins", curSkin.ToString("00000"), "desc"));
        }
        else
        {
            nameLabel.setText(dbManager.localeString("dinos", dinoStaticID.ToString(), "name"));
            descLabel.setText(string.Empty);
        }
        seriesIcon.sprite = Resources.Load<Sprite>("Dino/Icons/Skin_Emblem/emblem_" + dbManager.dinoSkinsStatic[curSkin].themeId.ToString("00"));

        // An earlier run that is still loading is not stopped here. The loadToken check discards
        // it instead.
        StartCoroutine("createDino");
    }

    IEnumerator createDino()
    {
        int token = ++loadToken;
        GameObject dinoObj = null;
        yield return StartCoroutine(AssetBundleResources.createDinoObject(curSkin.ToString("00000"), new Vector3(20, -120, -9.5f), Quaternion.identity, (GameObject obj) =>
            {
                dinoObj = obj;
            }));
        // This is checked after the load and again after the one-frame wait, because setDino may
        // have started a newer load in between.
        if (token != loadToken)
        {
            GameObject.Destroy(dinoObj);
            yield break;
        }
        Transform dinoTransform = dinoObj.transform;
        dinoTransform.parent = transform;
        yield return null;
        if (token != loadToken)
        {
            GameObject.Destroy(dinoObj);
            yield break;
        }

        dinoTransform.transform.Find("HPBar").GetComponent<HealthBar>().hide();

        sAnim = dinoTransform.GetComponent<SkeletonFixedAnimation>();
        sAnim.state.SetAnimation(0, "idle", true);

        Vector3 dinoOffset = DinoUIDisplay.getDinoCenter(dinoTransform.GetComponent<Dino>());
        Bounds size = dinoTransform.GetComponent<MeshFilter>().mesh.bounds;
        float dinoWidth = size.size.x;
        // A model wider than 13 units at the reference scale 0.035 is shrunk to 0.0117. For
        // example, a mesh width of 400 gives 400 × 0.035 = 14, which is over 13, so the small
        // scale is used.
        float scale = dinoWidth * 0.035f > 13 ? 0.0117f : 0.035f;
        dinoTransform.localScale = new Vector3(scale, scale, 1);
        // Shifts the model left by its centre offset, converted from the 0.035 reference to the
        // chosen scale, so the model sits centred on the card.
        dinoTransform.localPosition = new Vector3(dinoOffset.x / 0.035f * scale * -1, 0);

        // The figure is scaled by the same ratio (1, or about 0.334) so that its size relative to
        // the dino stays constant.
        littleman.transform.localScale = new Vector3(scale / 0.035f, scale / 0.035f, 1);
        littleman.transform.localPosition = new Vector3(-width / 3 * scale / 0.035f, 0, -0.1f);

        // Swaps which background stays at z 0 and which is pushed back to z 2: the normal
        // background for the reference scale, the large one for the reduced scale.
        if (scale == 0.035f)
        {
            bgNormal.localPosition = new Vector3(0, 0, 0);
            bgLarge.localPosition = new Vector3(0, 0, 2);
        }
        else
        {
            bgNormal.localPosition = new Vector3(0, 0, 2);
            bgLarge.localPosition = new Vector3(0, 0, 0);
        }
        dino = dinoTransform;
        // The card may have been hidden during loading, so the new renderer starts out matching
        // the current visibility.
        dinoTransform.GetComponent<Renderer>().enabled = !isHiding();

        dinoAtlasManager.applyCutoffSkin("Dino_" + curSkin.ToString("00000"), sAnim);
        // Applies the stored clipping area to the new mesh, because any setCutoff call made before
        // the load had no model to apply it to.
        setDinoCutoff();

        int dinoType = dbManager.dinoSettings[dinoStaticID].dinoZooType;
        // Mutation-type dinos switch to a different idle animation, replacing the one set above.
        if (dinoType == (int)Constant.Dinos.DINO_TYPE.MUTATION)
        {
            dino.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle_village", true);
        }
    }

    public override void show()
    {
        if (dino != null)
        {
            dino.GetComponent<Renderer>().enabled = true;
        }
        base.show();
    }
    public override void hide()
    {
        if (dino != null)
        {
            dino.GetComponent<Renderer>().enabled = false;
        }
        base.hide();
    }

    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
    {
        // Stored so that a model finishing its load later receives the same area.
        this._cutoffArea = _cutoffArea;
        setDinoCutoff();
        base.setCutoff(_cutoff, _cutoffArea);
    }

    void setDinoCutoff()
    {
        if (dino != null)
        {
            // A new property block on each call sets only the clipping vector on this renderer,
            // without changing the shared material.
            MaterialPropertyBlock m = new MaterialPropertyBlock();
            m.SetVector("_ClippingArea", _cutoffArea);
            dino.GetComponent<MeshRenderer>().SetPropertyBlock(m);
        }
    }
}

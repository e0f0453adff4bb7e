/*
 * Loads and animates one dinosaur model inside a UI panel, framing it against one of three
 * backgrounds with a scaled figure beside it. setDino triggers a reload when the skin changes.
 * updateInfo destroys the current model, increments loadToken and starts createDino, which loads
 * the asset, discards it if a newer load has begun, then sets scale, position, background and
 * clipping. Update drives the skeleton animation by hand, and show, hide and setCutoff keep the
 * model's renderer and clipping in step with the panel.
 */
using UnityEngine;
using System.Collections;

public class DinoUIDisplay : UIIcon
{
    public const float defaultDinoScale = 0.035f;

    private DatabaseManager dbManager;
    private NPCatlasManager dinoAtlasManager;

    private Transform dino = null;
    private SkeletonFixedAnimation sAnim;
    public UIIcon littleman;
    public Transform bgLarge;
    public Transform bgNormal;
    public Transform bgWater;

    /// <summary>
    /// A reload happens only when the skin differs from this value, so calling setDino again with
    /// the same skin changes nothing, including the stored static id.
    /// </summary>
    private int curSkin = 0;
    private int dinoStaticID = 0;
    /// <summary>
    /// Incremented for each load request. Each createDino run compares its captured copy against
    /// this value to tell whether it has been superseded.
    /// </summary>
    private int loadToken = 0;

    /// <summary>
    /// Stored so that a model which finishes loading after setCutoff still receives the current
    /// clipping area.
    /// </summary>
    private Vector4 _cutoffArea;

    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        dinoAtlasManager = dbManager.GetComponent<NPCatlasManager>();

        width = bgNormal.GetComponent<UIComponent>().width;
        height = bgNormal.GetComponent<UIComponent>().height;
        
        littleman.transform.localPosition = new Vector3(-width / 3f, 0,-0.1f);

        hide();
    }

    private void Update()
    {
        // The skeleton is advanced by the frame delta only while the panel is visible. sAnim is
        // assigned before dino, so it is always set whenever dino is non-null.
        if (dino!=null && !isHiding())
        {
            sAnim.Update(Time.deltaTime);
        }
    }

    public void setDino(int dinoStaticID, int curSkin)
    {
        if (this.curSkin != curSkin)
        {
            this.curSkin = curSkin;
            this.dinoStaticID = dinoStaticID;
            updateInfo();
        }
    }

    private void updateInfo()
    {
        if (dino != null)
        {
            Destroy(dino.gameObject);
            dino = null;
        }
        loadToken++;
        StartCoroutine("createDino");
    }

    private IEnumerator createDino()
    {
        int token = loadToken;
        GameObject dinoObj = null;
        yield return StartCoroutine(AssetBundleResources.createDinoObject(curSkin.ToString("00000"), new Vector3(20, -120, -9.5f), Quaternion.identity, obj => { dinoObj = obj; }));
        Transform dinoTransform = dinoObj.transform;

        dinoTransform.parent = transform;
        int dinoType = dbManager.dinoSettings[dinoStaticID].dinoZooType;
        yield return null;
        // This check runs after the load and one extra frame, so any request made during that time
        // takes precedence.
        if (token != loadToken)
        {
            // A newer load has started; this creature is no longer wanted.
            Destroy(dinoTransform.gameObject);
            yield break;
        }
        dinoTransform.transform.Find("HPBar").GetComponent<HealthBar>().hide();
        sAnim = dinoTransform.GetComponent<SkeletonFixedAnimation>();
        sAnim.state.SetAnimation(0, "idle", true);
        
        Vector3 dinoOffset = getDinoCenter(dinoTransform.GetComponent<Dino>());
        Bounds size = dinoTransform.GetComponent<MeshFilter>().mesh.bounds;
        float dinoWidth = size.size.x;
        // Wide models are shrunk. A mesh width of 400 times 0.035 is 14, which is over 13, so
        // scale drops to 0.0117. A width of 300 gives 10.5 and keeps 0.035.
        float scale = dinoWidth * defaultDinoScale > 13 ? 1.17f / 100 : defaultDinoScale;

        dinoTransform.localScale = new Vector3(scale, scale, 1);
        // The center offset is divided by the default scale and multiplied by the chosen one, so
        // at default scale the model shifts by exactly -offset.x.
        dinoTransform.localPosition = new Vector3(dinoOffset.x / defaultDinoScale * scale * -1, 0);

        // The figure scales by the same ratio: 1 at default scale and about 0.33 when shrunk.
        // dinoZooType 4 moves it back to z 1.9.
        littleman.transform.localScale = new Vector3(scale / defaultDinoScale, scale / defaultDinoScale, 1);
        littleman.transform.localPosition = new Vector3(-width / 3 * scale / defaultDinoScale, 0, -0.1f + (dinoType == 4 ? 2 : 0));

        // The chosen background sits at z 0 and the other two at z 2. Water is used for type 4,
        // normal at default scale, and large when the model is shrunk.
        if (dinoType == 4)
        {
            bgWater.localPosition = new Vector3(0, 0, 0);
            bgNormal.localPosition = new Vector3(0, 0, 2);
            bgLarge.localPosition = new Vector3(0, 0, 2);
        }
        else if (scale == defaultDinoScale)
        {
            bgWater.localPosition = new Vector3(0, 0, 2);
            bgNormal.localPosition = new Vector3(0, 0, 0);
            bgLarge.localPosition = new Vector3(0, 0, 2);
        }
        else
        {
            bgWater.localPosition = new Vector3(0, 0, 2);
            bgNormal.localPosition = new Vector3(0, 0, 2);
            bgLarge.localPosition = new Vector3(0, 0, 0);
        }

        dino = dinoTransform;
        // A load that finishes while the panel is hidden keeps its renderer off until show is
        // called.
        dinoTransform.GetComponent<Renderer>().enabled = !isHiding();
        dinoAtlasManager.applyCutoffSkin("Dino_" + curSkin.ToString("00000"), sAnim);
        setDinoCutoff();

        // For type 3, the idle loop set above is replaced by idle_village.
        if (dinoType == 3)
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
        this._cutoffArea = _cutoffArea;
        setDinoCutoff();
        base.setCutoff(_cutoff, _cutoffArea);
    }

    private void setDinoCutoff()
    {
        if (dino != null)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            block.SetVector("_ClippingArea", _cutoffArea);
            dino.GetComponent<MeshRenderer>().SetPropertyBlock(block);
        }
    }

    /// <summary>
    /// The center comes from a CenterPoint child if present, otherwise the midpoint of chest and
    /// torso, otherwise torso alone. z is zeroed and the result is multiplied by the model's x
    /// scale.
    /// </summary>
    public static Vector3 getDinoCenter(Dino dino)
    {
        Transform ct = dino.transform.FindChild("CenterPoint");
        Transform t = dino.transform.Find("torso");
        Transform c = dino.transform.Find("chest");

        Vector3 pos;
        if (ct != null)
        {//有中心點時
            pos = ct.localPosition;
        }
        else if (c != null && t != null)
        {//有上下半身，取中間
            pos = (c.localPosition + t.localPosition) * 0.5f;
        }
        else if (c == null && t != null)
        {//只有上半身
            pos = t.localPosition;
        }
        else
        {//都沒有(6,18沒有上半身)
            // The fallback uses the mesh bounds. A center of (0, 5) with extents (4, 5) gives (-4,
            // 5): half the width to the left and half the height up.
            Bounds size = dino.GetComponent<MeshFilter>().mesh.bounds;
            pos = new Vector3((size.center.x) - size.max.x, size.center.y - size.min.y);
        }
        pos.z = 0;
        pos *= dino.transform.localScale.x;
        return pos;
    }
}

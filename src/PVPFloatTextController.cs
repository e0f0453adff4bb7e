/*
 * Drives one floating number sprite. An init overload sets a launch velocity on the attached
 * Rigidbody2D, prepares the ImageFloatText digits, scale and starting color, and starts a
 * countdown from the life time. Each Update then applies scale changes, may move the sprite along
 * z, fades it, steps through colors and destroys the GameObject once the countdown falls below
 * zero. One init overload must run before the first Update, since Update uses imageText.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PVPFloatTextController : MonoBehaviour
{
    /// <summary>
    /// The default countdown length in seconds; the int overload replaces it when _lifeTime is
    /// non-zero.
    /// </summary>
    public float lifeTime = 0.8f;
    public Vector3 force;
    /// <summary>
    /// Random launch spread: each axis is drawn between force plus this value and force minus it.
    /// </summary>
    public Vector3 forceScatter;
    public float alpha = 0.8f;
    public Vector3 scaleSize;
    Vector3 initialScaleSize;
    public float notAlphaTime;
    /// <summary>
    /// Values 0 to 6 use the colored number sheet. The two NOCOLOR values use the white sheet with
    /// the value minus 10, so 10 becomes 0 and 11 becomes 1.
    /// </summary>
    public ImageType imageType = ImageType.TYPE_1_R;
    public bool moveZPosition = true;
    /// <summary>
    /// A frame counter used to step through floatTextColorChangeList, one color per frame.
    /// </summary>
    private int changeFlag = 0;

    public Color floatTextColor = new Color(1, 1, 1);
    public List<Color> floatTextColorChangeList = new List<Color>();

    public Material imageMaterial;

    // 内部変数
    float timer = -1.0f;
    private ImageFloatText imageText;

    void Awake()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Changes to scaleSize made after init are passed to the text only when the value differs
        // from the last one applied.
        if (scaleSize != initialScaleSize)
        {
            imageText.setTextLocalScale (scaleSize);
            initialScaleSize = scaleSize;
        }

        if (moveZPosition) {
            // Subtracting a vector whose z is -0.1 adds 0.1 to the local z on every frame.
            gameObject.transform.localPosition -= new Vector3 (0, 0, (-0.1f));
        }

        // For the first notAlphaTime seconds the multiplier is 1; after that it is alpha, which
        // drops by 0.0001 per frame. For example, lifeTime 0.8 and notAlphaTime 0.3 give
        // alphaTimer 0.5, so fading starts once timer falls below 0.5.
        float alphaTimer = lifeTime - notAlphaTime;
        float blendAlpha = (timer < alphaTimer ? alpha : 1.0f);
        alpha = (timer < alphaTimer ? alpha - 0.0001f: alpha);

        // 色の変更
        if (floatTextColorChangeList.Count == 0)
        {
            // Keeps the current RGB and scales the text's current alpha by blendAlpha.
            imageText.setTextColor(imageText.r, imageText.g, imageText.b, imageText.a * blendAlpha);
        }
        else
        {
            // 変更中
            int flagNo = changeFlag % floatTextColorChangeList.Count;
            imageText.setTextColor(floatTextColorChangeList[flagNo].r, floatTextColorChangeList[flagNo].g, floatTextColorChangeList[flagNo].b, imageText.a * blendAlpha);
            changeFlag++;
        }

        // ライフカウント
        timer -= Time.deltaTime;

        // 時間切れなら
        if (timer < 0.0f) {
            // 消滅
            Destroy (gameObject);
        }
    }

    /// <summary>
    /// The combat-hit overload always randomizes the velocity and shows info.hitHP, passing the
    /// element and its relation to the text.
    /// </summary>
    public void init(FloatTextInfo info, Element element = Element.none, enumElementRelation elementRelation = enumElementRelation.None)
    {
        // 移動速度を補正
        float xVel = UnityEngine.Random.Range(force.x + forceScatter.x, force.x - forceScatter.x);
        float yVel = UnityEngine.Random.Range(force.y + forceScatter.y, force.y - forceScatter.y);
        Rigidbody2D vel = gameObject.GetComponent<Rigidbody2D>();
        // Requires a Rigidbody2D on the same GameObject.
        vel.velocity = new Vector3(xVel, yVel, 0);

        imageText = GetComponent<ImageFloatText>();

        switch (imageType) {
        case ImageType.TYPE_0:
        case ImageType.TYPE_1_R:
        case ImageType.TYPE_1_G:
        case ImageType.TYPE_2_R:
        case ImageType.TYPE_2_G:
        case ImageType.TYPE_3_R:
        case ImageType.TYPE_3_G:
            imageText.init ((int)imageType, "PVP/Textures/number");
            imageText.setTextInt (info.hitHP, element ,elementRelation);
            imageText.setTextLocalScale (scaleSize);
            break;
        case ImageType.TYPE_NOCOLOR_SMALL:
        case ImageType.TYPE_NOCOLOR_BIG:
            imageText.init ((int)imageType - 10, "PVP/Textures/number_white_floatText");
            imageText.setTextInt (info.hitHP, element, elementRelation);
            imageText.setTextLocalScale (scaleSize);

            if (imageMaterial != null) {
                imageText.setImageMaterial (imageMaterial);
            }

            break;
        }

        // 残り時間の初期値を設定
        timer = lifeTime;

        // 初期スケールをセット
        initialScaleSize = scaleSize;

        // The start color is floatTextColor, or the first entry of the change list when that list
        // is not empty, with alpha as its opacity.
        if (floatTextColorChangeList.Count == 0)
        {
            imageText.setTextColor(floatTextColor.r, floatTextColor.g, floatTextColor.b, alpha);
        }
        else
        {
            imageText.setTextColor(floatTextColorChangeList[0].r, floatTextColorChangeList[0].g, floatTextColorChangeList[0].b, alpha);
        }
    }

    /// <summary>
    /// The plain-number overload uses exactly force as the velocity unless forecRandom is set, and
    /// always loads the colored number sheet.
    /// </summary>
    public void init(int showNumber, bool addPlus = false, bool forecRandom = false, float _lifeTime = 0)
    {
        // 移動速度を補正
        float xVel = !forecRandom ? force.x : UnityEngine.Random.Range(force.x + forceScatter.x, force.x - forceScatter.x);
        float yVel = !forecRandom ? force.y : UnityEngine.Random.Range(force.y + forceScatter.y, force.y - forceScatter.y);
        Rigidbody2D vel = gameObject.GetComponent<Rigidbody2D>();
        vel.velocity = new Vector3(xVel, yVel, 0);

		imageText = GetComponent<ImageFloatText>();
		imageText.init((int)imageType, "PVP/Textures/number");
		imageText.setTextInt(showNumber, addPlus, false);
		imageText.setTextLocalScale(scaleSize);
		
		// 残り時間の初期値を設定
        if (_lifeTime == 0)
		{
			timer = lifeTime;
		}
		else
		{
            // A custom life time also sets alpha to 90% of it; for example, 0.5 s gives an alpha
            // of 0.45.
            alpha = _lifeTime * 0.9f;	
            timer = _lifeTime;
		}
		
		// 初期スケールをセット
		initialScaleSize = scaleSize;
		
		if (floatTextColorChangeList.Count == 0)
		{
			imageText.setTextColor(floatTextColor.r, floatTextColor.g, floatTextColor.b, alpha);
		}
		else
		{
			imageText.setTextColor(floatTextColorChangeList[0].r, floatTextColorChangeList[0].g, floatTextColorChangeList[0].b, alpha);
		}
    }

    // 表示する画像種別
    public enum ImageType
    {
        TYPE_0 = 0,
        TYPE_1_R = 1,
        TYPE_1_G = 2,
        TYPE_2_R = 3,
        TYPE_2_G = 4,
        TYPE_3_R = 5,
        TYPE_3_G = 6,
        TYPE_NOCOLOR_SMALL = 10,
        TYPE_NOCOLOR_BIG = 11,
    }
}

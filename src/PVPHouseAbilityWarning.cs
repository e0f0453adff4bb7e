/*
 * Shows a row of ability icons on a nine-slice background that stretches to fit however many icons
 * are visible. Each icon is created once, either per house ability ID or per soul buff, parented
 * under the icon layer and left hidden. Show, warning and buff-cast calls change one icon's state,
 * count the visible icons again, and then resize the background and lay the icons out.
 * onGamePlayUpDate ticks every icon so that blinking and momentary icons advance before the layout
 * is redone. init must run first because setBG caches the child transforms and sizes that every
 * layout reads, and an ID must be created before it is shown or warned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PVPHouseAbilityWarning : MonoBehaviour
{
    public Transform abilityIconTransform;

    /// <summary>
    /// Child names of the nine background pieces in row order, top-left to bottom-right, so index 4
    /// is the stretched centre, 1 and 7 the top and bottom edges, and 3 and 5 the side edges.
    /// </summary>
    private string[] names = new string[9] { "tl", "t", "tr", "l", "c", "r", "bl", "b", "br" };

    /// <summary>
    /// Local scale of each piece at setBG time; only the centre's y scale is reused when the centre
    /// is resized.
    /// </summary>
    private Vector3[] bgSpriteLocalScale = new Vector3[9];
    /// <summary>
    /// World bounds of each piece at setBG time, used to push corners and edges half their own size
    /// outside the content area.
    /// </summary>
    private Vector3[] bgSpriteBoundSize = new Vector3[9];
    /// <summary>
    /// Size of each piece at unit scale (bounds divided by local scale), so a target width divided
    /// by this gives the needed x scale.
    /// </summary>
    private Vector3[] bgOriginalBoundSize = new Vector3[9];
    /// <summary>
    /// Width and height of the most recently created icon; every icon is laid out as if it had this
    /// size, and it stays zero until the first icon is created.
    /// </summary>
    private Vector3 abilityIconBoundSize;

    private SpriteRenderer[] bgSpriteRenders = new SpriteRenderer[9];
    private Transform[] bgSpriteTransforms = new Transform[9];

    private Transform bgTransform;
    private Transform bgArrowTransform;
    private Transform abilityIconLayer;

    private SpriteSheet sheet;

    private Dictionary<BtBuff, PVPHouseAbilityWarningIcon> soulBuffIcon = new Dictionary<BtBuff, PVPHouseAbilityWarningIcon>(); //标记靠魂buff生成的icon
    /// <summary>
    /// Icons keyed by house ability ID; abilityIconShow and abilityIconWarning index it directly,
    /// so an ID never passed to createHouseAbilityIcon throws KeyNotFoundException.
    /// </summary>
    private Dictionary<int, PVPHouseAbilityWarningIcon> prepareAbilityIcon = new Dictionary<int, PVPHouseAbilityWarningIcon>();
    /// <summary>
    /// Receives every icon from both create paths, hidden or not; visibility is filtered through
    /// isHide wherever it is counted.
    /// </summary>
    private List<PVPHouseAbilityWarningIcon> abilityIcons = new List<PVPHouseAbilityWarningIcon>(); //正在显示的icon

    public void init()
    {
        setBG();
        bgHide();
    }

    /// <summary>
    /// Icons are ticked before counting, so one whose momentary display just expired is already
    /// hidden and drops out of this layout.
    /// </summary>
    public void onGamePlayUpDate()
    {
        int showIconNumber = 0;
        List<PVPHouseAbilityWarningIcon> showIcons = new List<PVPHouseAbilityWarningIcon>();
        foreach (PVPHouseAbilityWarningIcon icon in abilityIcons)
        {
            icon.iconUpDate();
            if (!icon.isHide())
            {
                showIconNumber++;
                showIcons.Add(icon);
            }
        }
        // Keeps the background one icon wide when nothing is visible, but showIcons is still
        // empty, so changeBGSize hides the background anyway.
        showIconNumber = showIconNumber < 1 ? 1 : showIconNumber;
        changeBGSize(showIconNumber, showIcons);
    }

    public void createHouseAbilityIcon(Sprite abilityIcon, int abilityID)
    {
        PVPHouseAbilityWarningIcon icon = null;
        // An existing ID only swaps the sprite and keeps the icon's current state; a new ID gets a
        // fresh hidden instance.
        if (prepareAbilityIcon.ContainsKey(abilityID))
        {
            icon = prepareAbilityIcon[abilityID];
            icon.initIcon(abilityIcon);
        }
        else
        {
            Transform abilityIconInstance = UnityEngine.Object.Instantiate(abilityIconTransform);
            abilityIconInstance.transform.position = abilityIconLayer.position;
            // Position is set in world space first and the parent assignment keeps world position,
            // so the icon starts at the layer's origin.
            abilityIconInstance.transform.parent = abilityIconLayer;

            icon = abilityIconInstance.GetComponent<PVPHouseAbilityWarningIcon>();
            icon.initIcon(abilityIcon);
            icon.iconHide();
            prepareAbilityIcon.Add(abilityID, icon);
            abilityIcons.Add(icon);

            SpriteRenderer sr = abilityIconInstance.GetComponent<SpriteRenderer>();
            // Overwrites the shared layout size with this icon's bounds, affecting how every later
            // layout measures all icons.
            abilityIconBoundSize = sr.bounds.size;
        }
    }

    /// <summary>
    /// Same pattern as building icons but keyed by buff; this path also refreshes
    /// abilityIconBoundSize.
    /// </summary>
    public void setSoulBuffAbilityIcon(Sprite abilityIcon, BtBuff buff)
    {
        PVPHouseAbilityWarningIcon icon = null;
        if (soulBuffIcon.ContainsKey(buff))
        {
            icon = soulBuffIcon[buff];
            icon.initIcon(abilityIcon);
        }
        else
        {
            Transform abilityIconInstance = UnityEngine.Object.Instantiate(abilityIconTransform);
            abilityIconInstance.transform.position = abilityIconLayer.position;
            abilityIconInstance.transform.parent = abilityIconLayer;

            icon = abilityIconInstance.GetComponent<PVPHouseAbilityWarningIcon>();
            icon.initIcon(abilityIcon);
            icon.iconHide();
            soulBuffIcon.Add(buff, icon);
            abilityIcons.Add(icon);

            SpriteRenderer sr = abilityIconInstance.GetComponent<SpriteRenderer>();
            abilityIconBoundSize = sr.bounds.size;
        }
    }

    /// <summary>
    /// The icon is shown before counting, so the count is at least one; bgShow runs after the
    /// resize, so the background appears already sized.
    /// </summary>
    public void abilityIconShow(int abilityID)
    {
        prepareAbilityIcon[abilityID].iconShow();
        int showIconNumber = 0;
        List<PVPHouseAbilityWarningIcon> showIcons = new List<PVPHouseAbilityWarningIcon>();
        foreach (PVPHouseAbilityWarningIcon icon in abilityIcons)
        {
            if (!icon.isHide())
            {
                showIconNumber++;
                showIcons.Add(icon);
            }
        }
        changeBGSize(showIconNumber, showIcons);
        bgShow();
    }

    public void abilityIconWarning(int abilityID)
    {
        // Calling this again on an icon that is already warning does not restart its blink,
        // because iconWarning ignores a repeated call.
        prepareAbilityIcon[abilityID].iconWarning();
        int showIconNumber = 0;
        List<PVPHouseAbilityWarningIcon> showIcons = new List<PVPHouseAbilityWarningIcon>();
        foreach (PVPHouseAbilityWarningIcon icon in abilityIcons)
        {
            if (!icon.isHide())
            {
                showIconNumber++;
                showIcons.Add(icon);
            }
        }
        changeBGSize(showIconNumber, showIcons);
        bgShow();
    }

    public void buffCasting(BtBuff buff, enumCastType castType)
    {
        // An unknown buff changes no icon but still relayouts; DurationEnd only hides, and if
        // nothing is left visible changeBGSize hides the background.
        if (soulBuffIcon.ContainsKey(buff))
        {
            switch (castType)
            {
                case enumCastType.Moment:
                    soulBuffIcon[buff].iconShowMoment();
                    bgShow();
                    break;
                case enumCastType.DurationStart:
                    soulBuffIcon[buff].iconShow();
                    bgShow();
                    break;
                case enumCastType.DurationEnd:
                    soulBuffIcon[buff].iconHide();
                    break;
            }
        }

        int showIconNumber = 0;
        List<PVPHouseAbilityWarningIcon> showIcons = new List<PVPHouseAbilityWarningIcon>();
        foreach (PVPHouseAbilityWarningIcon icon in abilityIcons)
        {
            if (!icon.isHide())
            {
                showIconNumber++;
                showIcons.Add(icon);
            }
        }
        changeBGSize(showIconNumber, showIcons);
    }

    public void hideAbilityWarning()
    {
        bgHide();
        allIconsHide();
    }

    /// <summary>
    /// Hides only the ID-keyed icons and leaves the background and soul-buff icons as they are; the
    /// next relayout resizes around what remains.
    /// </summary>
    public void hideHouseAbilityIcon()
    {
        foreach (var prepareAbility in prepareAbilityIcon)
        {
            prepareAbility.Value.iconHide();
        }
    }

    private void changeBGSize(int showIconNumber, List<PVPHouseAbilityWarningIcon> icons)
    {
        float showIconNumberFloat = Convert.ToSingle(showIconNumber);
        float xSpace = 0.05f; //每個圖像之間的距離
        // Content width is n icons plus 0.05 between neighbours, for example 3 icons 0.4 wide give
        // 1.2 + 0.1 = 1.3; the height stays the centre piece's height.
        float newHeight1 = abilityIconBoundSize.x * (showIconNumberFloat) + xSpace * (showIconNumberFloat-1);
        Vector2 calculateBoundSize = new Vector2(newHeight1, bgSpriteBoundSize[4].y);

        // Each corner sits half the content plus half its own size away from the centre, so it
        // hugs the content rectangle.
        bgSpriteTransforms[0].localPosition = new Vector3(-(calculateBoundSize.x * 0.5f + bgSpriteBoundSize[0].x * 0.5f),
                                                           calculateBoundSize.y * 0.5f + bgSpriteBoundSize[0].y * 0.5f,
                                                           0f);

        bgSpriteTransforms[1].localPosition = new Vector3(0f,
                                                          calculateBoundSize.y * 0.5f + bgSpriteBoundSize[1].y * 0.5f,
                                                          0f);
        // Top and bottom edges are stretched only in x; 1.3 wide content over a unit-scale edge
        // 0.5 wide gives x scale 2.6.
        bgSpriteTransforms[1].localScale = new Vector3(calculateBoundSize.x / bgOriginalBoundSize[1].x,
                                                       1f,
                                                       1f);

        bgSpriteTransforms[2].localPosition = new Vector3(calculateBoundSize.x * 0.5f + bgSpriteBoundSize[2].x * 0.5f,
                                                          calculateBoundSize.y * 0.5f + bgSpriteBoundSize[0].y * 0.5f,
                                                          0f);

        bgSpriteTransforms[3].localPosition = new Vector3(-(calculateBoundSize.x * 0.5f + bgSpriteBoundSize[3].x * 0.5f),
                                                          0f,
                                                          0f);

        // The centre takes the content width but keeps its starting y scale, and the side edges
        // are moved but never rescaled.
        bgSpriteTransforms[4].localScale = new Vector3(calculateBoundSize.x / bgOriginalBoundSize[4].x,
                                                       bgSpriteLocalScale[4].y,
                                                       1f);

        bgSpriteTransforms[5].localPosition = new Vector3(calculateBoundSize.x * 0.5f + bgSpriteBoundSize[5].x * 0.5f,
                                                          0f,
                                                          0f);

        bgSpriteTransforms[6].localPosition = new Vector3(-(calculateBoundSize.x * 0.5f + bgSpriteBoundSize[6].x * 0.5f),
                                                          -(calculateBoundSize.y * 0.5f + bgSpriteBoundSize[6].y * 0.5f),
                                                          0f);

        bgSpriteTransforms[7].localPosition = new Vector3(0f,
                                                         -(calculateBoundSize.y * 0.5f + bgSpriteBoundSize[7].y * 0.5f),
                                                          0f);
        bgSpriteTransforms[7].localScale = new Vector3(calculateBoundSize.x / bgOriginalBoundSize[7].x,
                                                       1f,
                                                       1f);

        bgSpriteTransforms[8].localPosition = new Vector3(calculateBoundSize.x * 0.5f + bgSpriteBoundSize[8].x * 0.5f,
                                                         -(calculateBoundSize.y * 0.5f + bgSpriteBoundSize[8].y * 0.5f),
                                                          0f);

        //for iconIndex
        for (int index = 0; index < icons.Count; index++)
        {
            // The first icon centre is at -(W - iconW)/2 and each next one is iconW + 0.05 further
            // right; for W 1.3 and iconW 0.4 this gives -0.45, 0, 0.45, centred on the background.
            icons[index].transform.localPosition = new Vector3(-((calculateBoundSize.x - abilityIconBoundSize.x) / 2) + (abilityIconBoundSize.x + xSpace) * Convert.ToSingle(index), 0);
        }

        // This step only ever hides; showing the background is left to the callers after resizing.
        if (icons.Count == 0)
        {
            bgHide();
        }
    }

    /// <summary>
    /// ID-keyed icons also sit in abilityIcons, so the second loop hides them a second time.
    /// </summary>
    private void allIconsHide()
    {
        for (int index = 0; index < abilityIcons.Count; index++)
        {
            abilityIcons[index].iconHide();
        }
        foreach (var prepareAbility in prepareAbilityIcon)
        {
            prepareAbility.Value.iconHide();
        }
    }

    private void setBG()
    {
        // FindChild looks up direct children by name; a missing child leaves null and the loop
        // below throws.
        bgTransform = transform.FindChild("BG");
        bgArrowTransform = transform.FindChild("BGArrow");
        abilityIconLayer = transform.FindChild("AbilityIconLayer");

        for (int index = 0; index < 9; index++)
        {
            bgSpriteTransforms[index] = bgTransform.FindChild(names[index]);
            bgSpriteRenders[index] = bgSpriteTransforms[index].GetComponent<SpriteRenderer>();
            bgSpriteLocalScale[index] = bgSpriteTransforms[index].localScale;
            bgSpriteBoundSize[index] = bgSpriteRenders[index].bounds.size;
            // Unscales the world bounds; a piece 2 units wide at scale 0.5 records 4.
            bgOriginalBoundSize[index] = new Vector3(bgSpriteRenders[index].bounds.size.x / bgSpriteTransforms[index].localScale.x,
                                                     bgSpriteRenders[index].bounds.size.y / bgSpriteTransforms[index].localScale.y,
                                                     0f);
        }

        bgHide();
    }

    /// <summary>
    /// The background and its arrow are always toggled together.
    /// </summary>
    private void bgShow()
    {
        bgTransform.gameObject.SetActive(true);
        bgArrowTransform.gameObject.SetActive(true);
    }

    private void bgHide()
    {
        bgTransform.gameObject.SetActive(false);
        bgArrowTransform.gameObject.SetActive(false);
    }
}

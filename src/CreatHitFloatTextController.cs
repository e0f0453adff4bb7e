using UnityEngine;

/// <summary>
/// The float texts of a battle actor ("FloatTxt"): the damage numbers of its hits, coloured by
/// who hit and how, and the defence and dino soul texts shown over it.
/// </summary>
public class CreatHitFloatTextController : MonoBehaviour
{
    public enum FloatTextType
    {
        DEFAULT,
        NONE,
        DINO_HIT_NORMAL,
        DINO_HIT_ABILITY,
        SOLDIER_HIT_NORMAL,
        SOLDIER_HIT_ABILITY,
        HOUSE_HIT_NORMAL,
        HOUSE_HIT_ABILITY,
    }

    /// <summary>
    /// Sprite numbers in the "Defense" sheet; 0 would show nothing.
    /// </summary>
    public enum DefenseTextType
    {
        Resist = 1,
        Dodge = 2,
        Reduce = 3,
    }

    /// <summary>
    /// Damage number prefabs (PVPFloatTextController) by FloatTextType; an empty slot uses the
    /// DEFAULT one.
    /// </summary>
    public Transform[] floatTextPrefabs = new Transform[0];
    /// <summary>
    /// Defence text prefab (PVPDefanseTextController).
    /// </summary>
    public Transform defenseTextPrefab;

    public void showFloatText(FloatTextInfo info, Element element = Element.none, enumElementRelation elementRelation = enumElementRelation.None)
    {
        if (info.type == FloatTextType.NONE)
            return;

        Transform prefab = floatTextPrefab(info.type);
        if (prefab == null)
            return;

        Transform text = Instantiate(prefab, transform.position, Quaternion.identity) as Transform;
        text.GetComponent<PVPFloatTextController>().init(info, element, elementRelation);
    }

    public void showDefenseText(DefenseTextType type, float x)
    {
        PVPDefanseTextController text = createDefenseText(x);
        if (text != null)
            text.init((int)type);
    }

    /// <summary>
    /// A defence text with a number, e.g. Reduce with 65 for a hit cut by 65 percent.
    /// </summary>
    public void showDefenseFloatText(DefenseTextType type, int number, float x)
    {
        PVPDefanseTextController text = createDefenseText(x);
        if (text != null)
            text.init((int)type, number);
    }

    public void showDinoSoulActiveText(enumCastEffect castEffect, float x)
    {
        PVPDefanseTextController text = createDefenseText(x);
        if (text != null)
            text.init(castEffect);
    }

    Transform floatTextPrefab(FloatTextType type)
    {
        int i = (int)type;
        if (i < floatTextPrefabs.Length && floatTextPrefabs[i] != null)
            return floatTextPrefabs[i];
        return floatTextPrefabs.Length > 0 ? floatTextPrefabs[(int)FloatTextType.DEFAULT] : null;
    }

    PVPDefanseTextController createDefenseText(float x)
    {
        if (defenseTextPrefab == null)
            return null;
        Vector3 pos = new Vector3(x, transform.position.y, transform.position.z);
        Transform text = Instantiate(defenseTextPrefab, pos, Quaternion.identity) as Transform;
        return text.GetComponent<PVPDefanseTextController>();
    }
}

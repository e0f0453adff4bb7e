/*
 * Stores the background music and sound effect switches. Its constructors give defaults (both on),
 * explicit values, a copy of another instance, or values read from JSON. ToJson writes the same
 * "bgm" and "sfx" keys the JSON constructor reads, so the output can be read back. Equality
 * compares the two flags.
 */
using System;
using LitJson;

[Serializable]
public class SettingsInfoObject
{
    public bool bgm;
    public bool sfx;

    public SettingsInfoObject()
    {
        init(true, true);
    }

    public SettingsInfoObject(bool bgm, bool sfx)
    {
        init(bgm, sfx);
    }

    public SettingsInfoObject(SettingsInfoObject other)
    {
        init(other.bgm, other.sfx);
    }

    public SettingsInfoObject(JsonData json)
    {
        init(JsonToValue.Bool(json, "bgm", Database.NORMAL_BOOLEAN),
             JsonToValue.Bool(json, "sfx", Database.NORMAL_BOOLEAN));
    }

    private void init(bool bgm, bool sfx)
    {
        this.bgm = bgm;
        this.sfx = sfx;
    }

    public JsonData ToJson()
    {
        JsonData res = new JsonData();
        res["bgm"] = bgm;
        res["sfx"] = sfx;
        return res;
    }

    public override bool Equals(object obj)
    {
        if ((System.Object)this == null && obj == null)
        {
            return true;
        }

        if ((System.Object)this == null)
        {
            return false;
        }

        if (!(obj is SettingsInfoObject))
        {
            return false;
        }

        // Two instances are equal when both flags match. A null obj or an object of another type
        // fails the is test and returns false.
        return this.bgm == (obj as SettingsInfoObject).bgm && this.sfx == (obj as SettingsInfoObject).sfx;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public static bool operator ==(SettingsInfoObject a, SettingsInfoObject b)
    {
        // Handles a null left operand here, so Equals is never called on null: null == null is
        // true, and null == instance is false.
        if ((System.Object)a == null)
        {
            return (System.Object)b == null;
        }
        return a.Equals(b);
    }

    public static bool operator !=(SettingsInfoObject a, SettingsInfoObject b)
    {
        return !(a == b);
    }
}

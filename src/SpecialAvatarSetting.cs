/*
 * Holds one special-avatar setting, built from values or from server JSON. Both paths run the
 * parameterless constructor first, so abilityIDs starts empty, and then assign every field through
 * init.
 */
using LitJson;

/// <summary>
/// 特殊头像 资料结构
/// </summary>
/// <see cref="UserData.SpecialAvatar"/>
public class SpecialAvatarSetting {
    /// <summary> 特殊头像ID </summary>
    public int avatarID { get; private set; }
    /// <summary> 搭配 头像 所绑定 的 暴龙实体ID（普通Dino的Static）。<b>≦0</b>为<b>一般情境</b></summary>
    public int dinoStaticID { get; private set; }
    /// <summary> 搭配 头像 所绑定 的 暴龙能力（普通Ability的Static）。<b>null</b>或<b>长度0</b>为<b>一般情境</b></summary>
    public int[] abilityIDs { get; private set; }

    public SpecialAvatarSetting() {
        this.abilityIDs = new int[0];
    }

    /// <summary>
    /// The given array replaces the empty default as is, so a null argument leaves abilityIDs null.
    /// </summary>
    public SpecialAvatarSetting(int avatarID, int dinoStaticID, int[] abilityIDs) : this() {
        this.init(avatarID, dinoStaticID, abilityIDs);
    }

    /// <summary>
    /// Missing IDs become -1, and the empty array set by this() is the fallback for a missing
    /// passiveSkills key.
    /// </summary>
    public SpecialAvatarSetting(JsonData json) : this() {
        this.init(JsonToValue.Int(json, "avatarId", -1), JsonToValue.Int(json, "matchDinoId", -1),
            JsonToValue.IntArray(json, "passiveSkills", this.abilityIDs));
    }

    private void init(int avatarID, int dinoStaticID, int[] abilityIDs) {
        this.avatarID = avatarID;
        this.dinoStaticID = dinoStaticID;
        this.abilityIDs = abilityIDs;
    }

    public override string ToString() {
        return string.Format("[SpecialAvatarSetting: avatarID={0}, dinoStaticID={1}, abilityIDs={2}]", avatarID, dinoStaticID, abilityIDs);

    }
}

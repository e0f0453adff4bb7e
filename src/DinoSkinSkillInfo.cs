using System;
using LitJson;

/// <summary>
/// One bonus a dino skin gives: value added to the HP or attack (type) of the dino itself
/// (target 0) or of the soldiers of one profession (target = profession id).
/// </summary>
[Serializable]
public class DinoSkinSkillInfo
{
	public int target;
	public DinoSkinSkillType type;
	public float value;

	public DinoSkinSkillInfo(JsonData json)
	{
		target = json.Int("target", 0);
		type = (DinoSkinSkillType)json.Int("type", (int)DinoSkinSkillType.HP);
		value = json.Float("value", 0f);
	}

	public DinoSkinSkillInfo(DinoSkinSkillInfo other)
	{
		target = other.target;
		type = other.type;
		value = other.value;
	}
}

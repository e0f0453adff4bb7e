using System;
using LitJson;

/// <summary>
/// An exploration buff from the static sheet: its effect at level 1 and what each further level
/// adds.
/// </summary>
[Serializable]
public class StaticDiscoverBuff
{
	public string buffId;
	public float baseEffect;
	public float addEffect;

	public StaticDiscoverBuff(JsonData json)
	{
		buffId = json.String("buffId", string.Empty);
		baseEffect = json.Float("baseEffect", 0f);
		addEffect = json.Float("AddEffect", 0f);
	}
}

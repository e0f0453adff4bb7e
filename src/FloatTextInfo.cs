/// <summary>
/// One floating number over a hit target: the HP it lost (negative for healing), its max HP and
/// the kind of text.
/// </summary>
public class FloatTextInfo
{
	public int hitHP;
	public int maxHP;
	public CreatHitFloatTextController.FloatTextType type;

	public FloatTextInfo(int hitHP, int maxHP, CreatHitFloatTextController.FloatTextType type)
	{
		this.hitHP = hitHP;
		this.maxHP = maxHP;
		this.type = type;
	}
}

/// <summary>
/// One way a pet moves: the animation it plays and its speed in units per second.
/// </summary>
public class WalkParameter
{
	public string animationName;
	public float speed;

	public WalkParameter(string animationName, float speed)
	{
		this.animationName = animationName;
		this.speed = speed;
	}
}

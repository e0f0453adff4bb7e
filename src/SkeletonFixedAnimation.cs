/// <summary>
/// A skeleton animation that the engine's frames do not advance: its owner steps it with
/// Update(delta), so a battle's animations follow the game frames and replay alike.
/// </summary>
public class SkeletonFixedAnimation : SkeletonAnimation
{
    public override void Update()
    {
    }
}

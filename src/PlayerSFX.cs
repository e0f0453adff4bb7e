/// <summary>
/// Indexes into an SFXPlayer's sounds for the effects of falling items.
/// </summary>
public enum PlayerSFX
{
    bounceLand = 0,
}

using UnityEngine;

/// <summary>
/// UI9sliceIcon: Extends UIIcon with a sliced texture, a sliced front sprite name and an anchor setting.
/// </summary>
public class UI9sliceIcon : UIIcon
{
    /// <summary>
    /// Chooses which corner or point the sliced icon is anchored from.
    /// </summary>
    public enum AnchorList
    {
        TopLeft,     // Anchor from top-left corner
        Center,      // Anchor from center
    }

    public Texture2D sprite;
    public string slicedFrontName;
    public AnchorList anchor;
}

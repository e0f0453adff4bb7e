using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The sprites cut from one texture under Resources, looked up by sprite name.
/// </summary>
public class SpriteSheet {

	private Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

	/// <summary>
	/// Loads every sprite of the texture at path once; a later sprite with a name already taken is
	/// skipped.
	/// </summary>
	public SpriteSheet(string path) {
		Sprite[] all = Resources.LoadAll<Sprite>(path);
		if (all == null) {
			return;
		}
		foreach (Sprite sprite in all) {
			if (sprite != null && !sprites.ContainsKey(sprite.name)) {
				sprites.Add(sprite.name, sprite);
			}
		}
	}

	/// <summary>
	/// Null when the sheet has no sprite of that name.
	/// </summary>
	public Sprite get(string name) {
		Sprite sprite;
		if (name != null && sprites.TryGetValue(name, out sprite)) {
			return sprite;
		}
		return null;
	}
}

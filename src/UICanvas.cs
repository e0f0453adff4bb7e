using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A UIComponent to draw simple charts on: lines, dots and texts made as child objects in its
/// local space, all removed again by clear.
/// </summary>
public class UICanvas : UIComponent {

	/// <summary>
	/// A sprite one unit wide, stretched into lines and dots.
	/// </summary>
	public Sprite lineSprite;
	public Sprite dotSprite;
	public float lineWidth = 0.02f;
	public float dotSize = 0.08f;
	/// <summary>
	/// World size of one font point of the texts.
	/// </summary>
	public float characterSize = 0.01f;

	private List<GameObject> drawn = new List<GameObject>();

	public void clear() {
		foreach (GameObject go in drawn) {
			if (go != null) {
				Destroy(go);
			}
		}
		drawn.Clear();
	}

	/// <summary>
	/// A line from one local point to another; width is a factor of lineWidth. The line sits at the
	/// nearer of the two depths.
	/// </summary>
	public void addLine(Vector3 from, Vector3 to, float width, Color color) {
		GameObject line = createPart("Line", (from + to) / 2f, color, lineSprite);
		line.transform.localPosition = new Vector3(line.transform.localPosition.x, line.transform.localPosition.y, Mathf.Min(from.z, to.z));

		Vector2 d = to - from;
		line.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
		line.transform.localScale = new Vector3(d.magnitude, lineWidth * width, 1);
	}

	/// <summary>
	/// A dot at a local point; size is a factor of dotSize.
	/// </summary>
	public void addDot(Vector3 position, float size, Color color) {
		GameObject dot = createPart("Dot", position, color, dotSprite != null ? dotSprite : lineSprite);
		dot.transform.localScale = new Vector3(dotSize * size, dotSize * size, 1);
	}

	/// <summary>
	/// A text centred on a local point.
	/// </summary>
	public void addText(Vector3 position, string text, int fontSize, Color color) {
		GameObject label = new GameObject("Text");
		label.transform.parent = transform;
		label.transform.localPosition = position;
		label.transform.localRotation = Quaternion.identity;
		label.transform.localScale = Vector3.one;

		TextMesh textMesh = label.AddComponent<TextMesh>();
		textMesh.text = text;
		textMesh.fontSize = fontSize;
		textMesh.characterSize = characterSize;
		textMesh.color = color;
		textMesh.anchor = TextAnchor.MiddleCenter;
		textMesh.alignment = TextAlignment.Center;

		drawn.Add(label);
	}

	GameObject createPart(string name, Vector3 position, Color color, Sprite sprite) {
		GameObject part = new GameObject(name);
		part.transform.parent = transform;
		part.transform.localPosition = position;
		part.transform.localRotation = Quaternion.identity;

		SpriteRenderer spriteRenderer = part.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = sprite;
		spriteRenderer.color = color;

		drawn.Add(part);
		return part;
	}
}

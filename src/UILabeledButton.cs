using UnityEngine;

/// <summary>
/// A UIButton with a "Label" child text, which is dimmed while the button is disabled.
/// </summary>
public class UILabeledButton : UIButton {
	public Color labelColor = Color.white;
	public Color disabledLabelColor = new Color(0.5f, 0.5f, 0.5f);

	protected override void OnEnable() {
		base.OnEnable();
		setLabelColor(labelColor);
	}

	protected override void OnDisable() {
		base.OnDisable();
		setLabelColor(disabledLabelColor);
	}

	void setLabelColor(Color value) {
		Transform label = transform.Find("Label");
		if (label == null) return;

		TextMesh textMesh = label.GetComponent<TextMesh>();
		if (textMesh != null) {
			textMesh.color = value;
		}
	}
}

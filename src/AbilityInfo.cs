using UnityEngine;

/// <summary>
/// Tooltip bubble that shows an ability's (or profession's, equipment's) text at a point.
/// </summary>
public class AbilityInfo : UIIcon
{
	public TextMeshEx desc;

	public void initialize()
	{
		if (desc == null && transform.Find("Desc") != null)
			desc = transform.Find("Desc").GetComponent<TextMeshEx>();
		hide();
	}

	/// <summary>
	/// Shows text with the bubble at position; its own depth is kept.
	/// </summary>
	public void show(string text, Vector3 position)
	{
		if (desc != null)
			desc.setText(text);
		transform.position = new Vector3(position.x, position.y, transform.position.z);
		show();
	}
}

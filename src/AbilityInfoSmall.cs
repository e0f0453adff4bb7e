using UnityEngine;

/// <summary>
/// Small bubble with a reward's name and description, shown over the reward while the finger
/// holds its info button; any release hides it.
/// </summary>
public class AbilityInfoSmall : UIIcon
{
	public TextMeshEx nameLabel;
	public TextMeshEx descLabel;
	/// <summary>
	/// Where the bubble sits from the button it describes.
	/// </summary>
	public Vector3 offset = new Vector3(0f, 1f, -0.5f);

	void Update()
	{
		if (!isHiding() && Input.GetMouseButtonUp(0))
		{
			hide();
		}
	}

	public void show(ItemInfoObject gift, Vector3 position)
	{
		DatabaseManager dbManager = DatabaseManager.getRuntime();
		if (nameLabel != null)
			nameLabel.setText(dbManager.getItemName(gift.type));
		if (descLabel != null)
			descLabel.setText(dbManager.getItemDesc(gift.type));
		transform.position = position + offset;
		show();
	}
}

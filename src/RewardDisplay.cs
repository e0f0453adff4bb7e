using UnityEngine;

/// <summary>
/// Beside an ItemDisplay on an altar reward: shows the first item of a devote reward set, and
/// the reward's name once it has been received.
/// </summary>
[RequireComponent(typeof(ItemDisplay))]
public class RewardDisplay : MonoBehaviour
{
	public TextMeshEx nameLabel;

	private ItemDisplay itemDisplay;
	private GuildStaticAltarDevoteGifts gifts;

	void Awake()
	{
		itemDisplay = GetComponent<ItemDisplay>();
		if (nameLabel == null) {
			Transform t = transform.Find("NameLabel");
			if (t != null) nameLabel = t.GetComponent<TextMeshEx>();
		}
	}

	public void setItem(GuildStaticAltarDevoteGifts gifts)
	{
		this.gifts = gifts;
		if (gifts.rewards.Count > 0) {
			itemDisplay.setItem(gifts.rewards[0]);
		}
	}

	public void setItemName(string itemName)
	{
		if (nameLabel != null) {
			nameLabel.setText(itemName);
		}
	}

	/// <summary>
	/// Shows the item; the name stays hidden until showNameAtReceiving.
	/// </summary>
	public void show()
	{
		itemDisplay.show();
		if (nameLabel != null) {
			nameLabel.renderer.enabled = false;
		}
	}

	public void showNameAtReceiving()
	{
		if (nameLabel != null) {
			nameLabel.renderer.enabled = true;
		}
	}
}

using UnityEngine;

/// <summary>
/// Info button on a reward: touching it shows the reward's AbilityInfoSmall bubble. A slot with
/// no reward shows nothing.
/// </summary>
public class AbilityInfoButton : MonoBehaviour
{
	private AbilityInfoSmall abilityInfoSmall;
	private ItemInfoObject gift;

	public void initialize(AbilityInfoSmall abilityInfoSmall)
	{
		this.abilityInfoSmall = abilityInfoSmall;
		UIEventListener listener = GetComponent<UIEventListener>();
		listener.OnTouchStartDelegateList += showInfo;
	}

	public void setGiftInfo(ItemInfoObject gift)
	{
		this.gift = gift;
	}

	public void showInfo(GameObject go)
	{
		if (gift == null || abilityInfoSmall == null)
			return;
		abilityInfoSmall.show(gift, transform.position);
	}
}

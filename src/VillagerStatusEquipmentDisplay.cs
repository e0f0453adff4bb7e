/*
 * Shows one equipment item type with a level frame, an icon and a count badge, plus a description
 * bubble that opens on touch start and closes on drag start or button release. setData stores the
 * type and amount but redraws only when visible; show always redraws first, so updates made while
 * hidden still appear.
 */
using UnityEngine;

public class VillagerStatusEquipmentDisplay : UIIcon
{
	private DatabaseManager dbManager;
	public DatabaseManager.ItemType type { get; private set; }
	public int amount { get; private set; }

	public SpriteRenderer bg;
	public SpriteRenderer item;
	public UIIcon amountBG;
	public UILabel amountLbl;
	public UIIcon infoBubble;
	public TextMeshEx infoLabel;

	private bool showingInfo = false;
	
	void Start()
	{
		UIEventListener eventListener = GetComponent<UIEventListener>();
		eventListener.OnTouchStartDelegateList += showInfo;
		eventListener.OnDragStartDelegateList += hideInfo;
	}
	
	public void setData(DatabaseManager.ItemType type, int amount)
	{
		this.type = type;
		this.amount = amount;
		
		if (isHiding())
			return;
		updateInfo();
	}
	
	/// <summary>
	/// dbManager is assigned only here, on first use. An amount of 0 grays the frame and icon and
	/// hides the badge; 1 shows them in color without a badge; 2 or more, and any negative value,
	/// show the badge with the number.
	/// </summary>
	private void updateInfo()
	{
		if (dbManager == null)
			dbManager = DatabaseManager.getRuntime();

		bg.sprite = dbManager.getEquipmentFrame(dbManager.peopleEquipmentSettings[type].level);		
		item.sprite = dbManager.getItemIcon((int)type);
		
		if (amount == 0)
		{
			bg.material.SetFloat("_Gray", 1f);
			item.material.SetFloat("_Gray", 1f);
			amountBG.hide();
		}
		else if (amount == 1)
		{
			bg.material.SetFloat("_Gray", 0f);
			item.material.SetFloat("_Gray", 0f);
			amountBG.hide();
		}
		else
		{
			bg.material.SetFloat("_Gray", 0f);
			item.material.SetFloat("_Gray", 0f);
			amountBG.show();
			amountLbl.text = amount.ToString();
		}
		
		infoLabel.setText(dbManager.getItemDesc((int)type));
	}
	
	/// <summary>
	/// While visible, releasing the primary button anywhere closes an open bubble.
	/// </summary>
	void Update()
	{
		if (isHiding())
			return;
	
		if (showingInfo)
		{
			if (Input.GetMouseButtonUp(0))
			{
				hideInfo(gameObject, Vector2.zero);
				return;
			}
		}
			
	}
	
	public void showInfo(GameObject go)
	{
		infoBubble.show();
		showingInfo = true;
	}
	
	public void hideInfo(GameObject go, Vector2 delta)
	{
		infoBubble.hide();
		showingInfo = false;
	}

	public override void show()
	{
		updateInfo();
		base.show();
	}
	
	/// <summary>
	/// Also closes the bubble and clears showingInfo, so a reshown icon starts with the bubble
	/// closed.
	/// </summary>
	public override void hide()
	{
		amountBG.hide();
		hideInfo(gameObject, Vector2.zero);
		base.hide();
	}
}

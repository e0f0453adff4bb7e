/*
 * One tab of the store navigation list, representing a single store event. setEvent binds the
 * dynamic entry and looks up its static data, from which the title, tab sprite, required-level
 * badge and a blinking hot badge are set. Each frame it shows the unselected frame unless its
 * event is the one StoreDialog has selected. A tap asks StoreDialog to select it.
 */
using UnityEngine;

public class StoreNavigationDisplay : UIIcon
{
	private DatabaseManager dbManager;
	private StoreDialog storeDialog;
	
	private TextMeshEx title;
	private UIIcon unchooseFrame;

	private UIIcon hotBG;
	private UIIcon hotIcon1;
	private UIIcon hotIcon2;
	
	private UIIcon lv;
	private UIIcon lvTens;
	private UIIcon lvDigit;
	private UIIcon lv1Digit;
	
	private string numberPath = "UI/StoreDialog/Textures/LV_Number";
	private SpriteSheet numbers;
	
	/// <summary>
	/// Length, in milliseconds, of the window after an event starts during which the hot badge
	/// shows; initialize sets it to ten days.
	/// </summary>
	private long hotInterval;
	private float aniPeriod = 0.2f;
	
	/// <summary>
	/// Which of the two hot icons shows next. It flips every aniPeriod seconds, even while the
	/// badge is hidden.
	/// </summary>
	private bool aniControl;
	private float aniTimer;

	private StoreEventStaticInfoObject staticInfo;
	private StoreEventDynamicInfoObejct dynamicInfo;
	
	public void initialize(StoreDialog dialog)
	{
		dbManager = DatabaseManager.getRuntime();
		storeDialog = dialog;
		
		numbers = new SpriteSheet(numberPath);
		
		title = transform.Find("Title").GetComponent<TextMeshEx>();
		
		unchooseFrame = transform.Find("UnchooseFrame").GetComponent<UIIcon>();
		unchooseFrame.hide();

		hotBG = transform.Find("HotBG").GetComponent<UIIcon>();
		hotIcon1 = hotBG.transform.Find("Hot1").GetComponent<UIIcon>();
		hotIcon2 = hotBG.transform.Find("Hot2").GetComponent<UIIcon>();
		hotBG.hide();
		
		lv = transform.Find("LV").GetComponent<UIIcon>();
		lvTens = lv.transform.Find("Tens").GetComponent<UIIcon>();
		lvDigit = lvTens.transform.Find("Digit").GetComponent<UIIcon>();
		
		lv1Digit = lv.transform.Find("Digit").GetComponent<UIIcon>();
		
		lv.hide();
		
		hotInterval = 10 * DatabaseManager.millisecondsPerDay; 
		aniTimer = aniPeriod;
		
		UIEventListener eventList = transform.GetComponent<UIEventListener>();
		eventList.OnTapDelegateList += pressed;
		eventList.OnPressEndDelegateList += pressed;
	}
	
	public void setEvent(StoreEventDynamicInfoObejct dynamicInfo)
	{
		this.dynamicInfo = dynamicInfo;
		staticInfo = dbManager.shop.storeEventData[ dynamicInfo.id ];
		updateInfo();
	}
	
	public void updateInfo()
	{
		// setStaticInfo
		title.setText( staticInfo.title );
		setIcon();
	}
	
	private void Update()
	{
		if (!isHiding())
		{
			if (storeDialog.selectedEventId == staticInfo.id)
				unchooseFrame.hide();
			else
				unchooseFrame.show();
			
			// 用byTime( delta time )累計出來的而已
			aniTimer -= Time.deltaTime;
			
			if( aniTimer < 0 ){
				
				if( aniControl ){
					
					if( !hotBG.isHiding() ){
						
						hotIcon1.show();
						hotIcon2.hide();
					}
					aniControl = false;
					
				}else{
					
					if( !hotBG.isHiding() ){
						
						hotIcon1.hide();
						hotIcon2.show();
					}
					aniControl = true;
				}
				
				aniTimer = aniPeriod;
			}
			
		}
	}
	
	public override void show ()
	{
		// setIcon also shows the level badge again with the right digits, since hide() hid it.
		setIcon();
		base.show ();
	}

	public override void hide ()
	{
		hotBG.hide();
		lv.hide ();
		base.hide ();
	}
	
	/// <summary>
	/// Passes the scroll field's clipping area to the child icons, so the frame and badges are cut
	/// off along with the tab.
	/// </summary>
	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
	{
		unchooseFrame.setCutoff(_cutoff, _cutoffArea);
		hotBG.setCutoff(_cutoff ,_cutoffArea);
		lv.setCutoff(_cutoff, _cutoffArea);
		base.setCutoff(_cutoff, _cutoffArea);
	}
	
	public void pressed(GameObject go)
	{
		storeDialog.selectEvent(staticInfo);
	}
	
	public void setIcon()
	{
		// The sprite name uses a two-digit icon id, so iconId 5 loads StoreTab_05. When no such
		// sprite loads, the current sprite is kept.
		Sprite icon = Resources.Load<Sprite>( "UI/StoreDialog/Textures/StoreTab_" + staticInfo.iconId.ToString("00"));
		if ( icon != null )
			transform.GetComponent<SpriteRenderer>().sprite = icon;
		
		setHint();
		
		if (staticInfo.groupId == 7 && staticInfo.requiredLevel > 0)
		{
			lv.show();
			
			// Levels above 9 are drawn as tens and ones digits from the number sheet, so 25 uses
			// sprites 2 and 5. Smaller levels use the single-digit icon.
			if(staticInfo.requiredLevel > 9)
			{
				lv1Digit.hide();
				lvTens.transform.GetComponent<SpriteRenderer>().sprite = numbers.get(""+staticInfo.requiredLevel/10);
				lvDigit.transform.GetComponent<SpriteRenderer>().sprite = numbers.get(""+staticInfo.requiredLevel%10);
			}
			else
			{
				lv1Digit.transform.GetComponent<SpriteRenderer>().sprite = numbers.get(""+staticInfo.requiredLevel);
				lvTens.hide();
			}	
		}
	}
	
	public void setHint()
	{
		hotBG.hide();
		
		if (staticInfo.groupId != 8)
		{
			// A positive activeTime takes the place of the static startTime. With start time T,
			// the badge shows while now is strictly between T and T plus ten days, so it shows 3
			// days after T but not 11 days after. Group 8 events never get it.
			if ( dynamicInfo.activeTime > 0)
			{
			 	if( dynamicInfo.activeTime < DatabaseManager.now && DatabaseManager.now < dynamicInfo.activeTime + hotInterval)
					hotBG.show();
			}
			else
			{
				if ( staticInfo.startTime < DatabaseManager.now && DatabaseManager.now < staticInfo.startTime + hotInterval)
					hotBG.show();
			}
		}
	}
};

/*
 * A list row for the chiefs' house dialog that shows either an assistance request (dino head,
 * player head, names and an enhance button) or a past assistance log entry (player head, names and
 * elapsed time). initialize must run first: it caches the database runtime and the owning dialog
 * and wires both buttons. Each setInfo overload stores one info object, clears the other, toggles
 * the two sections and calls updateInfo, which picks its branch by which object is non-null. The
 * button handlers pass the stored assist info to the dialog before opening a follow-up dialog, and
 * setNamesInfo moves one shared names block to the active section's anchor.
 */
using UnityEngine;

public class HouseOfChiefsScrollDisplay : UIIcon
{
	public UIIcon assistanceInfosIcon;
	public TextMeshEx categoryText;
	// Assistance Part
	// Dino
	public UIButton dinoHeadButton;
	public SpriteRenderer dinoHeadRender;
	// Facebook
	public SpriteRenderer FBHeadRender;
	// Totem
	public SpriteRenderer totemHeadRender;
	// Names Display Position
	public Transform assistNamePosition;
	public UIButton assistButton;
	public TextMeshEx assistButtonText;
	// Assisted Logs Part
	public UIIcon assistedLogsIcon;
	// Facebook
	public SpriteRenderer logFBHeadRender;
	// Totem
	public SpriteRenderer logTotemHeadRender;
	// Names Display Position
	public Transform logNamePosition;
	public TextMeshEx logAssistMessageText;
	public TextMeshEx logAssistTimeText;
	// Names Display
	public UIIcon namesIcon;
	// Include Facebook Name
	public UIIcon nameWithFbIcon;
	public TextMeshEx fbNameText;
	public TextMeshEx memberNameFbText;
	public TextMeshEx memberNameFbNoBandText;
	public TextMeshEx memberBandFbText;
	// No Facebook Name
	public UIIcon nameWithNoFbIcon;
	public TextMeshEx memberNameNoFbText;
	public TextMeshEx memberNameNoFbNoBandText;
	public TextMeshEx memberBandNoFbText;

	private DatabaseManager dbManager;
	private HouseOfChiefsDialog houseOfChiefsDialog;
	// Infomations
	private HouseOfChiefsAssistInfoObject assistInfo;
	/// <summary>
	/// After either setInfo call at most one of assistInfo and logInfo is non-null; updateInfo
	/// checks assistInfo first.
	/// </summary>
	private HouseOfChiefsLogInfoObject logInfo;

	public void initialize( HouseOfChiefsDialog houseOfChiefsDialog)
	{
		dbManager = DatabaseManager.getRuntime ();
		this.houseOfChiefsDialog = houseOfChiefsDialog;
		// The log message text is the same for every entry, so it is set once here rather than in
		// updateInfo.
		logAssistMessageText.setText(dbManager.localeString( "dialogs", "hoc", "myAssistLog"));

		//Assist button listener
		UIEventListener eventListener = assistButton.GetComponent<UIEventListener>();
		// The same handler is registered for both tap and press-end, so it runs on whichever of
		// these events the listener raises.
		eventListener.OnTapDelegateList += onAssistButtonPressed;
		eventListener.OnPressEndDelegateList += onAssistButtonPressed;

		//Dino display button listener
		eventListener = dinoHeadButton.GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += onDinoInfoButtonPressed;
		eventListener.OnPressEndDelegateList += onDinoInfoButtonPressed;

	}

	/// <summary>
	/// Switches the row into assistance mode; logInfo is cleared so updateInfo and the button
	/// handlers act only on the request.
	/// </summary>
	public void setInfo(HouseOfChiefsAssistInfoObject info)
	{
		//Assistance Part
		assistInfo = info;

		//Assisted Logs Part
		logInfo = null;

		// show assist icon
		assistanceInfosIcon.show ();
		dinoHeadButton.show();
		assistButton.show ();

		// hide assisted logs icon
		assistedLogsIcon.hide ();

		updateInfo ();
	}
		
	/// <summary>
	/// Switches the row into log mode; with assistInfo cleared, both button handlers do nothing
	/// even if their events still fire.
	/// </summary>
	public void setInfo(HouseOfChiefsLogInfoObject info)
	{
		assistInfo = null;

		logInfo = info;
		// hide assist icon
		assistanceInfosIcon.hide ();
		dinoHeadButton.hide();
		assistButton.hide ();
		// show assisted logs icon
		assistedLogsIcon.show ();

		updateInfo ();
	}

	private void onAssistButtonPressed(GameObject btnObj)
	{
		// The target must be stored on the dialog before turnOn, because the opened dialog reads
		// assistTargetInfo from there.
		if (assistInfo != null) 
		{
			// Pass info.
			houseOfChiefsDialog.assistTargetInfo = assistInfo;
			// Open enhance dialog.
			WindowManager.getRuntime ().menuDialogs.hocEnhance.turnOn ();
		}
	}

	private void onDinoInfoButtonPressed(GameObject btnObj)
	{
		if (assistInfo != null) 
		{
			houseOfChiefsDialog.assistTargetInfo = assistInfo;
			// Open dino info dialog.
			WindowManager.getRuntime ().menuDialogs.hocDinoInfo.turnOn ();
		}
	}

	/// <summary>
	/// Refreshes whichever section is active; with both infos null nothing is touched.
	/// </summary>
	private void updateInfo()
	{
		// The dino icon path pads curSkin to five digits, so skin 42 loads
		// "Dino/Icons/DinoPick_No00042".
		if (assistInfo != null) 
		{
			// set head
			//Dino Display
			dinoHeadRender.sprite = Resources.Load<Sprite>("Dino/Icons/DinoPick_No" + assistInfo.dino.curSkin.ToString("00000"));
			//FB Display
			bool useFB = assistInfo.img.Contains( "https://");
			if( useFB )
			{
				dbManager.socialHub.getFBimage(assistInfo.img, 
					x=> FBHeadRender.sprite = x
				);

				FBHeadRender.GetComponent<UIIcon>().show();
				totemHeadRender.GetComponent<UIIcon>().hide();
			}
			else
			{
				//Totem Display
				totemHeadRender.sprite = Resources.Load<Sprite>("Totem/Textures/TotemTop_" + assistInfo.totem.ToString("000"));
				FBHeadRender.GetComponent<UIIcon>().hide();
				totemHeadRender.GetComponent<UIIcon>().show();
			}

			// The names block is shared by both sections, so its position is taken from this
			// section's anchor.
			setNamesInfo(assistNamePosition.position, assistInfo.fbFriend, assistInfo.fbName, assistInfo.name, assistInfo.bandName);

			assistButtonText.setText(dbManager.localeString( "dialogs", "hoc", "enhance"));

			// Times Limit
			if (dbManager.tribeInfo.hocMemberInfo.assistanceNum >= dbManager.assistanceNumLimit) 
			{
				// When the member's assistance count reaches the limit (e.g. count 5 with limit
				// 5), the button is disabled and its text grayed.
				assistButton.enabled = false;
				assistButtonText.color = Color.gray;
			}
			else
			{
				assistButton.enabled = true;
				assistButtonText.color = Color.white;
			}
		}
		else if (logInfo != null) 
		{

			// set head
			//FB Display
			bool useFB =logInfo.img.Contains( "https://");
			
			if( useFB )
			{
				dbManager.socialHub.getFBimage(logInfo.img, 
				                                    x=> logFBHeadRender.sprite = x
				                                    );
				
				logFBHeadRender.GetComponent<UIIcon>().show();
				logTotemHeadRender.GetComponent<UIIcon>().hide();
			}
			else
			{
				//Totem Display
				logTotemHeadRender.sprite = Resources.Load<Sprite>("Totem/Textures/TotemTop_" + logInfo.totem.ToString("000"));
				logFBHeadRender.GetComponent<UIIcon>().hide();
				logTotemHeadRender.GetComponent<UIIcon>().show();
			}

			setNamesInfo(logNamePosition.position, logInfo.fbFriend, logInfo.fbName, logInfo.name, logInfo.bandName);

			// Elapsed time is the current time minus assistedTime, formatted by UILabel.
			logAssistTimeText.setText(UILabel.getTimePastString(DatabaseManager.now - logInfo.assistedTime));
		}

	}

	/// <summary>
	/// Chooses one of four name layouts: with or without the Facebook name, each with or without a
	/// band line.
	/// </summary>
	private void setNamesInfo(Vector3 position, bool fbFriend, string fbName, string name, string bandName)
	{

		// Set Names Display
		namesIcon.transform.position = position;

		// Set name
		if (fbFriend) 
		{
			//With FB Name
			nameWithFbIcon.show();
			nameWithNoFbIcon.hide();
			fbNameText.setText(fbName);
			// A null or empty band name switches to the no-band label, and the band label is
			// hidden.
			if (!string.IsNullOrEmpty(bandName)) 
			{
				memberNameFbText.GetComponent<UIComponent>().show();
				memberNameFbNoBandText.GetComponent<UIComponent>().hide();
				memberNameFbText.setText(name);
				memberBandFbText.GetComponent<UIComponent>().show();
				memberBandFbText.setText(bandName);
			} 
			else 
			{
				memberNameFbText.GetComponent<UIComponent>().hide();
				memberNameFbNoBandText.GetComponent<UIComponent>().show();
				memberNameFbNoBandText.setText(name);
				memberBandFbText.GetComponent<UIComponent>().hide();
			}
		}
		else
		{
			//With out FB Name
			nameWithFbIcon.hide();
			nameWithNoFbIcon.show();
			if (!string.IsNullOrEmpty(bandName)) 
			{
				memberNameNoFbText.GetComponent<UIComponent>().show();
				memberNameNoFbNoBandText.GetComponent<UIComponent>().hide();
				memberNameNoFbText.setText(name);
				memberBandNoFbText.GetComponent<UIComponent>().show();
				memberBandNoFbText.setText(bandName);
			} 
			else 
			{
				memberNameNoFbText.GetComponent<UIComponent>().hide();
				memberNameNoFbNoBandText.GetComponent<UIComponent>().show();
				memberNameNoFbNoBandText.setText(name);
				memberBandNoFbText.GetComponent<UIComponent>().hide();
			}
		}
	}

	/// <summary>
	/// The two buttons are shown together with the row itself, whatever mode it is in.
	/// </summary>
	public override void show()
	{
		base.show();
		dinoHeadButton.show ();
		assistButton.show ();
	}

	public override void hide()
	{
		base.hide();
		dinoHeadButton.hide ();
		assistButton.hide ();
	}

	/// <summary>
	/// The cutoff area is passed on to the two buttons as well.
	/// </summary>
	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
	{
		base.setCutoff(_cutoff, _cutoffArea);
		dinoHeadButton.setCutoff(_cutoff, _cutoffArea);
		assistButton.setCutoff(_cutoff, _cutoffArea);
	}
}

/*
 * Runs the evolution workshop dialog, which switches between three pages (evo item production,
 * rune crafting and manufacturing). It also hosts a tappable NPC with a timed speech bubble.
 * initialize looks up children, initializes each page and wires every button for both tap and
 * press-end. open resets per-visit state and shows the dialog, which redraws the page currentPage
 * names; it can also play a bounce and a sound, and shows the illustration once as a tutorial.
 * Page switches do nothing while isAnimating is set. Back returns from a sub-page to the
 * production page, or leaves the dialog from there.
 */
using UnityEngine;

public class EvoWorkshopDialog : UIDialog {

	DatabaseManager dbManager;

	public HouseDialogs houseDialogs;
	TextMeshEx title;
	TextMeshEx nameLabel;
	public UIButton craftRuneBtn;
	public UIButton manufactureBtn;
	UIButton backBtn;

	public Transform npc;
	public UIIcon npcSpeechBubble;
	TextMeshEx npcSpeechContext;
	/// <summary>
	/// Gossip index moved forward by each NPC tap and reset to 0 by open.
	/// </summary>
	int counter;
	/// <summary>
	/// Seconds left before the speech bubble hides; zero or below means no countdown is running.
	/// </summary>
	float timer = -1f;

	public enum WorkshopPages
	{
		productEvoItem,
		craftRunes,
		manufacture,
	};
	WorkshopPages currentPage;

	public EvoItemProductPage evoItemProductPage;
	public CraftRunePage craftRunePage;
	public ManufacturePage manufacturePage;

	public bool isAnimating;	// to be precise, this show animating

	public override void	initialize() {
		dbManager = DatabaseManager.getRuntime();

		houseDialogs = transform.parent.GetComponent<HouseDialogs>();

		title = transform.Find("Title").GetComponent<TextMeshEx>();
		transform.Find("Name").GetComponent<TextMeshEx>().setText(dbManager.localeString("houseNames", "evoWorkshop", "1"));

		craftRuneBtn = transform.Find("CraftRunes").GetComponent<UIButton>();
		manufactureBtn = transform.Find("Manufacture").GetComponent<UIButton>();
		backBtn = transform.Find("ButtonBack").GetComponent<UIButton>();
		craftRuneBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "evoWorkshop", "craftRunes"));
		manufactureBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "evoWorkshop", "manufacture"));
		transform.Find("Illustration/Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "illustration"));

		npc = transform.Find("Nix");
		GameObject.Find("Database").GetComponent<NPCatlasManager>().applyCutoffSkin("Nix", npc.GetComponent<SkeletonAnimation>());
		npcSpeechBubble = transform.Find("CharacterSpeechBubble").GetComponent<UIIcon>();
		npcSpeechContext = npcSpeechBubble.transform.Find("Text").GetComponent<TextMeshEx>();

		evoItemProductPage = transform.Find("ProductPage").GetComponent<EvoItemProductPage>();
		evoItemProductPage.initialize();
		craftRunePage = transform.Find("CraftRunePage").GetComponent<CraftRunePage>();
		craftRunePage.initialize();
		manufacturePage = transform.Find("ManufacturePage").GetComponent<ManufacturePage>();
		manufacturePage.initialize();

		UIEventListener npcListener = npc.GetComponent<UIEventListener>();
		npcListener.OnTapDelegateList += npcTapped;
		npcListener.OnPressEndDelegateList += npcTapped;

		UIEventListener craftRuneListener = craftRuneBtn.GetComponent<UIEventListener>();
		craftRuneListener.OnTapDelegateList += showCraftRunePage;
		craftRuneListener.OnPressEndDelegateList += showCraftRunePage;
		UIEventListener manufactureListener = manufactureBtn.GetComponent<UIEventListener>();
		manufactureListener.OnTapDelegateList += showManufacturePage;
		manufactureListener.OnPressEndDelegateList += showManufacturePage;
		UIEventListener backBtnListener = backBtn.GetComponent<UIEventListener>();
		backBtnListener.OnTapDelegateList += backBtnDown;
		backBtnListener.OnPressEndDelegateList += backBtnDown;
		UIEventListener quitBtnListener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		// Quit and illustration buttons call the HouseDialogs entries directly.
		quitBtnListener.OnTapDelegateList += houseDialogs.exit.turnOn;
		quitBtnListener.OnPressEndDelegateList += houseDialogs.exit.turnOn;
		UIEventListener illustrateBtnListener = transform.Find("Illustration").GetComponent<UIEventListener>();
		illustrateBtnListener.OnTapDelegateList += houseDialogs.illustrate.turnOn;
		illustrateBtnListener.OnPressEndDelegateList += houseDialogs.illustrate.turnOn;

		// The dialog starts hidden until open is called.
		hide();
	}

	void	Update()
	{
		// Counting stops while hidden or when no countdown is active, so the bubble is hidden only
		// once, when the timer crosses zero.
		if(isHiding() || timer <= 0f)
		{
			return;
		}

		timer -= Time.deltaTime;
		if(timer <= 0f)
		{
			npcSpeechBubble.hide();
		}
	}

	public	void	npcSpeaks(string text, float timer = 2.5f)
	{
		// Empty or null text hides the bubble at once; other text stays up for timer seconds, 2.5
		// by default.
		if(string.IsNullOrEmpty(text))
		{
			npcSpeechBubble.hide();
		}
		else
		{
			npcSpeechContext.setText(text);
			npcSpeechBubble.show();
			this.timer = timer;
		}
	}

	public	void	open(bool animated, WorkshopPages defaultPage = WorkshopPages.productEvoItem)
	{
		currentPage = defaultPage;

		counter = 0;

		isAnimating = false;
		// A pending unlock flag is cleared and member data saved on the first open after it was
		// set.
		if(dbManager.evoItemUnlock)
		{
			dbManager.evoItemUnlock = false;
			dbManager.updateMemberData();
		}
		// show runs updateInfo, which opens the page that currentPage names.
		show();
		if(animated)
		{
			gameObject.AddComponent<BouncyEffect>().
			begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play(gameObject, "SE_Fuse", .5f);
		}

		// The illustration opens as a one-time tutorial, only after the main tutorial is finished
		// and while no mission tutorial is running. The flag is then saved so it is not shown
		// again.
		if( !dbManager.evoWorkShopTutorialShow
		   && dbManager.missionCenter.isTutorialFinished() 
		   && !dbManager.missionCenter.isAnyMissionTutorialExecuting())
		{ 
			houseDialogs.illustrate.turnOn(); 
			dbManager.evoWorkShopTutorialShow = true; 
			dbManager.updateMemberData(); 
		}
	}

	public	void	updateInfo()
	{
		switch(currentPage)
		{
		case WorkshopPages.craftRunes:	showCraftRunePage(gameObject); break;
		case WorkshopPages.productEvoItem:	showProductItemPage(gameObject); break;
		case WorkshopPages.manufacture:	showManufacturePage(gameObject); break;
		}
	}

	public	void	backBtnDown(GameObject go)
	{
		// From the production page back leaves the dialog; from another page it returns to
		// production unless a show animation is running.
		if(currentPage == WorkshopPages.productEvoItem)
		{
			houseDialogs.back.turnOn();
		}
		else
		{
			if(!isAnimating)
			{
				showProductItemPage(go);
			}
		}
	}

	public	void	npcTapped(GameObject go)
	{
		// Random.Range with int bounds excludes the maximum, so each tap moves counter on by 1 or
		// 2, and the first line of the gossip group for that counter is spoken.
		counter += Random.Range(1, 3);
		string[] dialogs = dbManager.getGossipingGroup("AIhint(EvoWorkshopDialog)", counter);
		npcSpeaks(dialogs[0]);
	}

	public	void	showProductItemPage(GameObject go)
	{
		// Page switches are ignored while isAnimating is set; open clears it.
		if(isAnimating)
		{
			return;
		}
		currentPage = WorkshopPages.productEvoItem;
		title.setText(dbManager.localeString("dialogs", "evoWorkshop", "title"));

		// The production page has no tab button of its own, so both tab buttons are enabled here;
		// each other page disables its own button in grey.
		enableLabeledButton(craftRuneBtn);
		enableLabeledButton(manufactureBtn);

		evoItemProductPage.show();
		craftRunePage.hide();
		manufacturePage.hide();
	}

	public	void	showCraftRunePage(GameObject go)
	{
		if(isAnimating)
		{
			return;
		}
		currentPage = WorkshopPages.craftRunes;
		title.setText(dbManager.localeString("dialogs", "craftRune", "title"));

		disableLabeledButton(craftRuneBtn);
		enableLabeledButton(manufactureBtn);

		evoItemProductPage.hide();
		craftRunePage.show();
		manufacturePage.hide();
	}

	public	void	showManufacturePage(GameObject go)
	{
		if(isAnimating)
		{
			return;
		}
		currentPage = WorkshopPages.manufacture;
		title.setText(dbManager.localeString("dialogs", "battleItem", "title"));

		enableLabeledButton(craftRuneBtn);
		disableLabeledButton(manufactureBtn);
		
		evoItemProductPage.hide();
		craftRunePage.hide();
		manufacturePage.show();
	}

	void	disableLabeledButton(UIButton btn)
	{
		btn.enabled = false;
		btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(0.5f, 0.5f, 0.5f);
	}
	
	void	enableLabeledButton(UIButton btn)
	{
		btn.enabled = true;
		btn.transform.Find("Label").GetComponent<TextMesh>().color = new Color(1f, 1f, 1f);
	}

	public	void	close()
	{
		hide();
	}

	public override void	show ()
	{
		// The NPC's renderer and collider follow the dialog, so it can be neither seen nor tapped
		// while hidden.
		npc.GetComponent<Renderer>().enabled = true;
		npc.GetComponent<BoxCollider2D>().enabled = true;
		updateInfo();
		base.show ();
	}
	public override void	hide ()
	{
		// Hiding also closes the bubble and every page, so the next show starts from the page
		// updateInfo picks.
		npc.GetComponent<Renderer>().enabled = false;
		npc.GetComponent<BoxCollider2D>().enabled = false;
		npcSpeechBubble.hide();
		evoItemProductPage.hide();
		craftRunePage.hide();
		manufacturePage.hide();
		base.hide ();
	}
}

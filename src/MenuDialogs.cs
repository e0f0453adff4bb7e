/*
 * Runs the menu-side dialogs as coroutine flows. open picks a flow from its first argument, and
 * each flow creates its dialog on first use, polls public triggers once per frame and acts on game
 * data held by the database manager. Most flows begin with startControlFlow and end with
 * endControlFlow. Those two use the shared next and back triggers to decide whether the window
 * manager opens the entry the flow just added, returns to the previous entry or clears its stack.
 * flowControlInAction keeps open from starting a second flow while one is running.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A flow acts on the first trigger it finds on, so flows reset the triggers they poll before their
/// loop. A trigger left on from earlier use would otherwise fire on the very first pass.
/// </summary>
public class MenuDialogs : DialogEntries
{
	/// <summary>
	/// Chooses the flow in open. friend, market, dailyBonus and oneShotMerchant also read further
	/// elements of open's params, as the casts in open show.
	/// </summary>
	public enum MenuDialogEntry
	{
		main,
		option,
		friend,
		mission,
		newbieMission,
		ranking,
		people,
		backpack,
		dinobooklist,
		market,
		dailyBonus,
		advertisement,
		guild,
		oneShotMerchant,
		houseOfChiefs,
		exchangeSerialNumber,
	}
	
	/// <summary>
	/// Full-screen collider of this object; new hides the inherited member of the same name. It is
	/// enabled only while a flow runs, so taps outside the dialogs reach the listener that
	/// initialize wires to exit.
	/// </summary>
	new public Collider2D collider2D { get; private set; }
	
	
	private MainMenuDialog _mainMenuDialog;
	/// <summary>
	/// Built through UIDialog.create on first read and kept in the backing field. That first read
	/// also reads marketDialog and hands it to UIDialog.alsoBootsUp, so the market dialog is
	/// instantiated together with the main menu.
	/// </summary>
	public MainMenuDialog  mainMenuDialog
	{
		get
		{
			if (_mainMenuDialog == null)
			{
				_mainMenuDialog = (MainMenuDialog)UIDialog.create("UI/MenuDialog/MainMenuDialog", this, new Vector3(0, -0.2f, -0.1f));
				UIDialog.alsoBootsUp(new UIDialog[] {
					marketDialog,
				});
			}
			return _mainMenuDialog;
		}
	}
	
	private OptionDialog _optionDialog;
	/// <summary>
	/// Same lazy pattern as the other dialog properties: later reads return the cached instance.
	/// Unity's null test also passes for a destroyed object, so a destroyed dialog is created again
	/// on the next read.
	/// </summary>
	public OptionDialog  optionDialog
	{
		get
		{
			if (_optionDialog == null)
			{
				_optionDialog = (OptionDialog)UIDialog.create("UI/MenuDialog/OptionDialog", this, new Vector3(0, -0.2f, -0.1f));
			}
			return _optionDialog;
		}
	}

	private FriendDialog _friendDialog;
	public FriendDialog  friendDialog
	{
		get
		{
			if (_friendDialog == null)
			{
				_friendDialog = (FriendDialog)UIDialog.create("UI/MenuDialog/FriendDialog", this, new Vector3(0, -0.2f, -0.1f));
			}
			return _friendDialog;
		}
	}	
	
	private MissionDialog _missionDialog;
	public MissionDialog  missionDialog
	{
		get
		{
			if (_missionDialog == null)
			{
				_missionDialog = (MissionDialog)UIDialog.create("UI/MenuDialog/MissionDialog", this, new Vector3(0, -0.2f, -0.1f));
			}
			return _missionDialog;
		}
	}
	
	private NewbieMissionDialog _newbieMissionDialog;
	public NewbieMissionDialog newbieMissionDialog
	{
		get
		{
			if (_newbieMissionDialog == null)
			{
				_newbieMissionDialog = (NewbieMissionDialog)UIDialog.create("UI/MenuDialog/NewbieMissionDialog", this, new Vector3(0, -0.2f, -0.1f));
			}
			return _newbieMissionDialog;
		}
	}
	
	private RankingDialog _rankingDialog;
	public RankingDialog  rankingDialog
	{
		get
		{
			if (_rankingDialog == null)
			{
				_rankingDialog = (RankingDialog)UIDialog.create("UI/MenuDialog/RankingDialog", this, new Vector3(0, -0.2f, -0.1f));
			}
			return _rankingDialog;
		}
	}	
	
	private PeopleListDialog _peopleListDialog;
	public PeopleListDialog  peopleListDialog
	{
		get
		{
			if (_peopleListDialog == null)
			{
				_peopleListDialog = (PeopleListDialog)UIDialog.create("UI/MenuDialog/PeopleListDialog", this, new Vector3(0, -0.2f, -0.1f));
			}
			return _peopleListDialog;
		}
	}
	
	private BackpackDialog _backpackDialog;
	public BackpackDialog backpackDialog
	{
		get
		{
			if (_backpackDialog == null)
			{
				_backpackDialog = (BackpackDialog)UIDialog.create("UI/MenuDialog/BackpackDialog", this, new Vector3(0, -0.2f, -0.1f));
			}
			return _backpackDialog;
		}
	}
	
	private DinoBookListDialog _dinoBookListDialog;
	public DinoBookListDialog dinoBookListDialog
	{
		get
		{
			if (_dinoBookListDialog == null)
			{
				_dinoBookListDialog = (DinoBookListDialog)UIDialog.create("UI/MenuDialog/DinoBookListDialog", this, new Vector3(0, -0.2f, -0.1f));
				// Reading windowManager here requires initialize to have run first, because the
				// field is null until then.
				UIDialog.alsoBootsUp(new UIDialog[] {
					 windowManager.dinoDialogs.dinoPromoteDialog,
				});
			}
			return _dinoBookListDialog;
		}
	}

	private MarketDialog _marketDialog;
	public MarketDialog  marketDialog
	{
		get
		{
			if (_marketDialog == null)
			{
				_marketDialog = (MarketDialog)UIDialog.create("UI/MenuDialog/MarketDialog", this, new Vector3(0, 0, -0.1f));
				// Because mainMenuDialog reads this property on creation, the same requirement on
				// windowManager applies to the main menu.
				UIDialog.alsoBootsUp(new UIDialog[] {
					windowManager.dinoDialogs.dinoPromoteDialog,
				});
			}
			return _marketDialog;
		}
	}	

	private DailyBonusDialog _dailyBonusDialog;
	public DailyBonusDialog  dailyBonusDialog
	{
		get
		{
			if (_dailyBonusDialog == null)
			{
				_dailyBonusDialog = (DailyBonusDialog)UIDialog.create("UI/MenuDialog/DailyBonusDialog", this, new Vector3(0, 0, -0.2f));
			}
			return _dailyBonusDialog;
		}
	}
	
	private AdvertisementDialog _advertisementDialog;
	public AdvertisementDialog  advertisementDialog
	{
		get
		{
			if (_advertisementDialog == null)
			{
				_advertisementDialog = (AdvertisementDialog)UIDialog.create("UI/MenuDialog/AdvertisementDialog", this, new Vector3(0, -0.2f, -0.1f));
			}
			return _advertisementDialog;
		}
	}
	
	private GuildJoinDialog _guildJoinDialog;
	public GuildJoinDialog  guildJoinDialog
	{
		get
		{
			if (_guildJoinDialog == null)
			{
				_guildJoinDialog = (GuildJoinDialog)UIDialog.create("UI/MenuDialog/GuildJoinDialog", this, new Vector3(0, -0.2f, -0.1f));
				// Reading guildCreateDialog here creates the create dialog too, so it already
				// exists when the join flow's createGuild branch opens it.
				UIDialog.alsoBootsUp(new UIDialog[] {
					guildCreateDialog,
				});
			}
			return _guildJoinDialog;
		}
	}
	
	private OneShotMerchantDialog _oneShotMerchantDialog;
	public OneShotMerchantDialog  oneShotMerchantDialog
	{
		get
		{
			if (_oneShotMerchantDialog == null)
			{
				_oneShotMerchantDialog = (OneShotMerchantDialog)UIDialog.create("UI/MenuDialog/OneShotMerchantDialog", this, new Vector3(0, -0.2f, -2.0f));
			}
			return _oneShotMerchantDialog;
		}
	}
	
	private ExchangeSNDialog _ExchangeSNDialog;
	public ExchangeSNDialog exchangeSNDialog
	{
		get
		{
			if (_ExchangeSNDialog == null)
			{
				_ExchangeSNDialog = (ExchangeSNDialog)UIDialog.create("UI/MenuDialog/ExchangeSNDialog", this, new Vector3(0, -0.2f, -2.0f));
			}
			return _ExchangeSNDialog;
		}
	}

	private AccountResetDialog _accountResetDialog;
	public AccountResetDialog accountResetDialog
	{
		get
		{
			if (_accountResetDialog == null)
			{
				_accountResetDialog = (AccountResetDialog)UIDialog.create("UI/MenuDialog/AccountResetDialog", this, new Vector3(0, -0.2f, -2.0f));
				// Gives the instantiated object a fixed name, replacing the name it got on
				// creation.
				_accountResetDialog.transform.name = "AccountResetDialog";
			}
			return _accountResetDialog;
		}
	}
	
	private SelectCountryDialog _selectCountryDialog;
	public SelectCountryDialog selectCountryDialog
	{
		get
		{
			if (_selectCountryDialog == null)
			{
				_selectCountryDialog = (SelectCountryDialog)UIDialog.create("UI/MenuDialog/SelectCountryDialog", this, new Vector3(0, -0.2f, -3.0f));
			}
			return _selectCountryDialog;
		}
	}

	private GuildCreateDialog _guildCreateDialog;
	public GuildCreateDialog guildCreateDialog
	{
		get
		{
			if (_guildCreateDialog == null)
			{
				_guildCreateDialog = (GuildCreateDialog)UIDialog.create("UI/MenuDialog/GuildCreateDialog", this, new Vector3(0, -0.2f, -2.0f));
			}
			return _guildCreateDialog;
		}
	}

	private HouseOfChiefsDialog _houseOfChiefsDialog;
	public HouseOfChiefsDialog houseOfChiefsDialog
	{
		get
		{
			if (_houseOfChiefsDialog == null)
			{
				_houseOfChiefsDialog = (HouseOfChiefsDialog)UIDialog.create("UI/MenuDialog/HouseOfChiefsDialog", this, new Vector3(0, 0, -0.1f));
			}
			return _houseOfChiefsDialog;
		}
	}

	private VillagerStatusDialog _villagerStatusDialog;
	public VillagerStatusDialog villagerStatusDialog
	{
		get
		{
			if (_villagerStatusDialog == null)
			{
				// Uses the most negative z offset of the dialogs in this class.
				// peopleListDialogFlowControl moves the camera filter to -8 while it is nested
				// there.
				_villagerStatusDialog = (VillagerStatusDialog)UIDialog.create("UI/MenuDialog/VillagerStatusDialog", this, new Vector3(0, 0, -3.5f));
			}
			
			return _villagerStatusDialog;
		}
	}
	
	
	/// <summary>
	/// Filled once by initialize and read by every flow, so initialize must run before any call to
	/// open.
	/// </summary>
	private DatabaseManager dbManager;
	private WindowManager windowManager;
	private TribalManager tribalManager;
	private HouseManager houseManager;
	private CameraControl cameraCtrl;
	private AnimationManager animManager;
	
	
	/// <summary>
	/// Set in startControlFlow and cleared in endControlFlow; open returns without doing anything
	/// while it is true.
	/// </summary>
	private bool flowControlInAction = false;
	/// <summary>
	/// Stays true for the lifetime of this object once the equip confirmation is accepted, so
	/// villagerStatusDialogFlowControl asks only once.
	/// </summary>
	private bool askPlayerConfirmEquip;
	/// <summary>
	/// next, back and exit are shared by the flows. next means the flow added an entry to the
	/// window manager that should open next. back means return to the previous entry. exit is also
	/// raised by taps on the full-screen collider and leaves with neither of the other two on, so
	/// the stack is cleared.
	/// </summary>
	public CoroutineUtility.Trigger next = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger back = new CoroutineUtility.Trigger();
    public CoroutineUtility.Trigger exit = new CoroutineUtility.Trigger();

    // MENU
	public CoroutineUtility.Trigger backpack = new CoroutineUtility.Trigger();
	/// <summary>
	/// menuDialogFlowControl resets these before opening the main menu. shop is also polled by the
	/// market and one-shot merchant flows to leave for the cash store.
	/// </summary>
	public CoroutineUtility.Trigger peopleList = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger friend = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger dinoList = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger dailyBonus = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger options = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger shop = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger dinoBookList = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger market = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger exchange = new CoroutineUtility.Trigger();

    // OTHERS
	public CoroutineUtility.Trigger practice = new CoroutineUtility.Trigger();
	/// <summary>
	/// Per-flow triggers. The flow that polls a trigger usually resets it before entering its loop.
	/// </summary>
	public CoroutineUtility.Trigger delFriend = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger addFriend = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger jumpToAnother = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger goToMarket = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger harvestSP = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger refillStamina = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger goToHouse = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger showDetail = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger dinoInfo = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger goToDesignatedDialog = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger exchangeDino = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger refreshMarketItem = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger buyMarketItem = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger showPromote = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger hocShop = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger selecCountry = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger changeInfo = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger joinGuild = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger createGuild = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger goToShop = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger hocRemoveDino = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger hocPutDino = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger hocAssist = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger hocLog = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger hocMarket = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger hocRefresh = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger hocEnhance = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger hocDinoInfo = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger hocBuyTime = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger hocInfo = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger hocExpiryOut = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger exchangeCode = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger villagerEditNickname = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger closeVillagerStatusDialog = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger openPeopleListFromVillagerStatusDialog = new CoroutineUtility.Trigger();
	public CoroutineUtility.Trigger equipPeopleEquipments = new CoroutineUtility.Trigger();
	
	/// <summary>
	/// Must run once before open. It caches the managers and looks up the scene objects named
	/// "Managers" and "AnimationLayer". Those objects must exist, because GameObject.Find returns
	/// null and the GetComponent calls would then fail.
	/// </summary>
	public void initialize()
	{
		this.dbManager = DatabaseManager.getRuntime();
		this.windowManager = WindowManager.getRuntime();
		GameObject managersObject = GameObject.Find("Managers");
		this.houseManager = managersObject.GetComponent<HouseManager>();
		this.tribalManager = managersObject.GetComponent<TribalManager>();
		this.cameraCtrl = CameraControl.getRuntime();
		this.animManager = GameObject.Find("AnimationLayer").GetComponent<AnimationManager>();
		
		// Stretches the box collider over the screen and then disables it until startControlFlow,
		// so it catches input only while a flow runs.
		UIEventListener.setToFullScreen(this.GetComponent<BoxCollider2D>());
		this.collider2D = this.GetComponent<Collider2D>();
		this.collider2D.enabled = false;
		
		
		// Both a tap and the end of a press on the backdrop raise exit. Flows that poll exit treat
		// it as closing their dialog without a follow-up.
		UIEventListener listener = this.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += this.exit.turnOn;
		listener.OnPressEndDelegateList += this.exit.turnOn;
	}
	
	/// <summary>
	/// Dispatches to one flow coroutine by the MenuDialogEntry in param[0]. Extra elements are cast
	/// directly: friend and market need a page enum in param[1], and dailyBonus needs a bool.
	/// oneShotMerchant needs an SLGpeople, a string and a OneShotMerchant in param[1] to param[3].
	/// </summary>
	public override void open (params object[] param)
	{
		// StartCoroutine runs a coroutine up to its first yield before returning, so most flows
		// set this flag before open returns. The house of chiefs flow is different: it first waits
		// for the camera, and a non-member never sets the flag.
		if (this.flowControlInAction)
			return;
		
		if (param != null && param.Length > 0)
		{
			MenuDialogEntry entry = (MenuDialogEntry)param[0];
			switch (entry)
			{
			case MenuDialogEntry.main:
				StartCoroutine(this.menuDialogFlowControl());
				break;
			case MenuDialogEntry.option:
				StartCoroutine(this.optionDialogFlowControl());
				break;
			case MenuDialogEntry.friend:
				StartCoroutine(this.friendDialogFlowControl((FriendDialog.FriendPages)param[1]));
				break;
			case MenuDialogEntry.mission:
				StartCoroutine(this.missionDialogFlowControl());
				break;
			case MenuDialogEntry.newbieMission:
				StartCoroutine(this.newbieMissionDialogFlowControl());
				break;
			case MenuDialogEntry.ranking:
				StartCoroutine(this.rankingDialogFlowControl());
				break;
			case MenuDialogEntry.people:
				StartCoroutine(this.peopleListDialogFlowControl());
				break;
			case MenuDialogEntry.backpack:
				StartCoroutine(this.backpackDialogFlowControl());
				break;
			case MenuDialogEntry.dinobooklist:
				StartCoroutine(this.dinoBookListDialogFlowContorl());
				break;
			case MenuDialogEntry.market:
				StartCoroutine(this.marketDialogFlowControl((MarketDialog.MarketPages)param[1]));
				break;
			case MenuDialogEntry.dailyBonus:
				StartCoroutine(this.dailyBonusDialogFlowControl((bool)param[1]));
				break;
			case MenuDialogEntry.advertisement:
				StartCoroutine(this.advertisementDialogFlowControl());
				break;
			case MenuDialogEntry.guild:
				StartCoroutine(this.guildJoinDialogFlowControl());
				break;
			case MenuDialogEntry.oneShotMerchant:
				StartCoroutine(this.oneShotMerchantDialogFlowControl(param[1] as SLGpeople, (string)param[2], param[3] as OneShotMerchant));
				break;
			case MenuDialogEntry.houseOfChiefs:
				StartCoroutine(this.houseOfChiefsDialogFlowControl());
				break;
			case MenuDialogEntry.exchangeSerialNumber:
				StartCoroutine(this.exchangeSerialNumberFlowControl());
				break;
			}
		}
	}
	
	/// <summary>
	/// Resets the three shared triggers so a value left from the previous flow cannot decide this
	/// one. It then marks a flow active, enables the backdrop collider, hides the navigation bars
	/// and puts the camera filter at z -5. Nested dialogs move the filter and restore it to -5.
	/// </summary>
	private void startControlFlow()
	{
		this.next.reset();
		this.back.reset();
		this.exit.reset();
		
		this.flowControlInAction = true;
		this.collider2D.enabled = true;
		this.windowManager.hideNaviBars();
        this.cameraCtrl.showFilter(-5.0f);
	}
	
	/// <summary>
	/// Undoes startControlFlow and then picks what follows. next opens the last window-manager
	/// entry, the one the flow just added. back pops this flow's own entry and opens the one below
	/// it. Anything else, including exit, clears the stack.
	/// </summary>
	private void endControlFlow()
	{
		// The flag is cleared before the window manager is asked to open anything, so an open call
		// that reaches this class from there is not ignored.
		this.flowControlInAction = false;
		this.collider2D.enabled = false;
        this.cameraCtrl.hideFilter();
		this.windowManager.showNaviBars();
		
		if (this.next.isOn())
		{
			this.windowManager.openLastDialog();
		}
		else if (this.back.isOn())
		{
			this.windowManager.popLastDialog();
			this.windowManager.openLastDialog();
		}
		else
		{
			this.windowManager.clearStack();
		}
	}

    // MENU
    // ==================================================
    private IEnumerator menuDialogFlowControl()
	{
		// Each pass checks the triggers in the order below, and the first one found on decides.
		// Each choice adds its target entry and raises next.
		this.backpack.reset();
		this.peopleList.reset();
		this.friend.reset();
		this.dinoList.reset();
		this.dailyBonus.reset();
		this.options.reset();
		this.shop.reset();
		this.dinoBookList.reset();
		this.market.reset();
		this.exchange.reset();
		
		this.startControlFlow();
		// Every flow passes the window manager's animationTrigger state to its dialog's open. In
		// this class, only the house of chiefs market branch raises that trigger.
		this.mainMenuDialog.open(this.windowManager.animationTrigger.isOn());
		
		while (true)
		{
			if (this.backpack.isOn())
			{
				this.windowManager.Add("menuDialogs", MenuDialogEntry.backpack);
				this.next.turnOn();
				break;
			}
			else if (this.peopleList.isOn())
			{
				this.windowManager.Add("menuDialogs", MenuDialogEntry.people);
				this.next.turnOn();
				break;
			}
			else if (this.friend.isOn())
			{
				// A player with no friends lands on the recommendation page, others on the friend
				// list. The newbie mission flow makes the same choice for its friend group.
				if (this.dbManager.socialHub.myFriendList.Count <= 0)
				{
					this.windowManager.Add("menuDialogs", MenuDialogEntry.friend, FriendDialog.FriendPages.recommand);
				}
				else
				{
					this.windowManager.Add("menuDialogs", MenuDialogEntry.friend, FriendDialog.FriendPages.list);
				}
				
				this.next.turnOn();
				break;
			}
			else if (this.dinoList.isOn())
			{
				this.windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.dinoList, DinoListDialog.DinoListDialogAction.listing, new DinoFilter(), string.Empty, new int[0]);
				this.next.turnOn();
				break;
			}
			else if (this.dailyBonus.isOn())
			{
				// This false becomes param[1] of the dailyBonus entry, which
				// dailyBonusDialogFlowControl passes to the dialog as getBonus.
				this.windowManager.Add("menuDialogs", MenuDialogEntry.dailyBonus, false);
				this.next.turnOn();
				break;
			}
			else if (this.options.isOn())
			{
				this.windowManager.Add("menuDialogs", MenuDialogEntry.option);
				this.next.turnOn();
				break;
			}
			else if (this.shop.isOn())
			{
				this.windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.shop);
				this.next.turnOn();
				break;
			}
			else if (this.dinoBookList.isOn())
			{
				this.windowManager.Add("menuDialogs", MenuDialogEntry.dinobooklist);
				this.next.turnOn();
				break;
			}
			else if (this.market.isOn())
			{
				this.windowManager.Add("menuDialogs", MenuDialogEntry.market, MarketDialog.MarketPages.market1);
				this.next.turnOn();
				break;
			}
			else if (this.exchange.isOn())
			{
				this.windowManager.Add("menuDialogs", MenuDialogEntry.exchangeSerialNumber);
				this.next.turnOn();
				break;
			}
			else if (this.back.isOn())
			{
				// Raising back again just before leaving guarantees that endControlFlow finds it
				// on and returns to the previous entry. The other flows repeat this step for the
				// same reason.
				this.back.turnOn();
				break;
			}
			else if (this.exit.isOn())
			{
				// exit leaves both next and back off, so endControlFlow clears the window stack.
				break;
			}

            yield return null;
		}
		
		// The dialog is closed before endControlFlow, so it is gone before whatever entry opens
		// next.
		this.mainMenuDialog.close();
		this.endControlFlow();
	}

    private IEnumerator optionDialogFlowControl()
	{
		// Only back and exit end this flow; the dialog handles everything else itself. The mission
		// and backpack flows have the same shape.
		this.startControlFlow();
		this.optionDialog.open(this.windowManager.animationTrigger.isOn());

        while (true)
        {
			if (this.back.isOn())
			{
				this.back.turnOn();
				break;
			}
			else if (this.exit.isOn())
			{
				break;
			}

            yield return null;
        }

		this.optionDialog.close();
		this.endControlFlow();
	}
	
	/// <summary>
	/// Refreshes recommendations, shows the friend dialog on defaultPage, and then handles practice
	/// battles, friend deletion and invitations until the player leaves.
	/// </summary>
	private IEnumerator friendDialogFlowControl(FriendDialog.FriendPages defaultPage)
	{
		this.practice.reset();
		this.delFriend.reset();
		this.addFriend.reset();
		
		this.startControlFlow();
		
		SystemDialog.showConnectingSplash();
		// Both cached lists are emptied before readRecommend, so the dialog never shows old
		// entries mixed with the new reply.
		this.dbManager.socialHub.recommendList.Clear();
		this.dbManager.socialHub.searchResult.Clear();
		yield return base.StartCoroutine(this.dbManager.readRecommend());
		SystemDialog.hideConnectingSplash();
		this.friendDialog.open(this.windowManager.animationTrigger.isOn(), defaultPage);

		int result = -1;
		
		while (true)
		{
			if (this.practice.isOn())
			{
                // getDinoStatus returning 0 blocks the practice battle with a notice, and the
                // friend dialog stays open. Any other value proceeds.
                int res = CombatModeSelectDialog.getDinoStatus(this.dbManager);

                if (res == 0)
                {
					yield return base.StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "pvp", "noAvailableDino"), string.Empty)); //无龙，再见
                }
                else
                {
					SystemDialog.showConnectingSplash();
					// The opponent is whoever the friend list page currently targets. Its showId
					// selects the friendly PvP list to load before the PvP selectOpponent entry is
					// added.
					Int64 pvpID = this.friendDialog.friendListPage.target.showId;
					yield return base.StartCoroutine(this.dbManager.readFriendlyPvpList(pvpID));
					this.windowManager.pvpDialogs.lastOpponentCandidatesTime = -1;
					SystemDialog.hideConnectingSplash();
					
					this.windowManager.Add("pvpDialogs", PvPDialogs.PvPDialogEntry.selectOpponent, -1);
					this.next.turnOn();
					break;
                }
			}
			else if (this.delFriend.isOn())
			{
				FriendInfoObject target = this.friendDialog.friendListPage.target;
				
				// confirm
				result = -1;
				// result stays -1 unless the yes/no callback sets it, and only 1 deletes the
				// friend.
				yield return base.StartCoroutine(SystemDialog.yesNoDialog(
					string.Format(this.dbManager.localeString("dialogs", "friendList", "confirmDeleteFriend"), target.name),
					(r) => { result = r;},string.Empty,string.Empty));
				
				if (result == 1)
				{
					// The delete request starts without waiting. The friend list, friend count and
					// page change at once, and friends flagged isFbFriend do not lower
					// gameFriendsNum.
					StartCoroutine(this.dbManager.deleteFriend(target.showId));
					this.dbManager.missionCenter.updateMissionProgress();
					
					this.dbManager.socialHub.myFriendList.Remove(target);
					if (!target.isFbFriend)
						this.dbManager.socialHub.gameFriendsNum --;
					this.friendDialog.friendListPage.updateInfo();
				}
			}
			else if (this.addFriend.isOn())
			{
				// check whether the friend limit has been reached.
				if (this.dbManager.socialHub.gameFriendsNum >= this.dbManager.socialHub.gameFriendsUpperLimit)
				{
					yield return base.StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "mail", "gotFriendLimit"), string.Empty));
				}
				else
				{
					FriendInfoObject target = this.friendDialog.friendRecommandPage.target;
					// The invitation request runs in the background while the confirmation shows.
					// The invited player is then dropped from both the recommendation and the
					// search lists.
					StartCoroutine(this.dbManager.addFriend(target.showId));
					
					yield return base.StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "friendList", "friendInvitationSend"), string.Empty));

					this.dbManager.socialHub.recommendList.Remove(target);
					this.dbManager.socialHub.searchResult.Remove(target);
				}
			}
			else if (this.back.isOn())
			{
				this.back.turnOn();
				break;
			}
			else if (this.exit.isOn())
			{
				break;
			}

            yield return null;
        }
		
		this.friendDialog.close();
		this.endControlFlow();
	}
	
	private IEnumerator missionDialogFlowControl()
	{
		this.startControlFlow();
		this.missionDialog.open(this.windowManager.animationTrigger.isOn());

        while (true)
        {
			if (this.back.isOn())
			{
				this.back.turnOn();
				break;
			}
			else if (this.exit.isOn())
			{
				break;
			}

            yield return null;
        }

		this.missionDialog.close();
		this.endControlFlow();
	}
	
	
	/// <summary>
	/// Hides the status bar for the newbie mission dialog and shows it again on the way out.
	/// jumpToAnother sends the player to wherever the chosen mission's group points.
	/// </summary>
	private IEnumerator newbieMissionDialogFlowControl()
	{
		this.startControlFlow();
		
		this.windowManager.statusBar.hide();
		this.newbieMissionDialog.open(this.windowManager.animationTrigger.isOn());
		
		this.jumpToAnother.reset();
		
		while (true)
		{
			if (this.jumpToAnother.isOn())
			{
				// The chosen mission's taskID keys missionCenter.settings, and its groupID picks
				// the destination. A group not listed below does nothing, and the loop keeps
				// running.
				MissionDynamicInfoObject missionInfo = this.newbieMissionDialog.missionJumpTo;
				MissionStaticInfoObject missionData = this.dbManager.missionCenter.settings[missionInfo.taskID];
				switch (missionData.groupID)
				{
				case 2004:
				case 2009:
				case 2014:
				case 2019:
				case 2024:
				case 2029:
				case 2034:
				{
					// These groups add a store entry with the mission's maxCount as its argument.
					this.windowManager.Add("storeDialogs", missionData.maxCount);
					this.next.turnOn();
				}
					break;
				case 2001:
				case 2002:
				case 2007:
				case 2027:
				case 2032:
				{
					this.windowManager.Add("pvpDialogs", PvPDialogs.PvPDialogEntry.selectMode);
					this.next.turnOn();
				}
					break;
				case 2003:
				case 2008:
				case 2013:
				case 2033:
				{
					this.windowManager.Add("houseDialogs", this.tribalManager.houseManager.totem);
					this.next.turnOn();
				}
					break;
				case 2006:
				{
					// Only a yes (1) opens the guild through the guild sign and raises next. A no
					// keeps the newbie dialog open.
					int ok = 0;
					yield return StartCoroutine(SystemDialog.yesNoDialog(this.dbManager.localeString("dialogs", "newbieMission", "goToBand"), (x) => {ok = x;}, string.Empty, string.Empty));

					if (ok == 1) {
						this.tribalManager.houseManager.guildSign.openGuild(null);
						this.next.turnOn();
					}
					break;
				}
				case 2011:
				case 2012:
				case 2023:
				case 2028:
				{
					// Picks the first zoo holding a dino, replaced by any later zoo whose dino has
					// discoverId <= 0 and a higher level than the current pick. With no dino
					// anywhere, it uses the first empty zoo. Example: A(level 5), B(empty),
					// C(level 8, discoverId 0) selects C; with discoverId 3 on C, A stays.
					Zoo targetWithDino = null;
					Zoo targetWithoutDino = null;
					for (int i = 0; i < this.tribalManager.zooManager.zoos.Count; i++)
					{
						var zoo = this.tribalManager.zooManager.zoos[i];
						if (zoo.dino != null)
						{
							if (targetWithDino == null ||
								(zoo.dino.dynamicData.discoverId <= 0 && zoo.dino.level > targetWithDino.dino.level))
								targetWithDino = zoo;
						}
						else if (targetWithoutDino == null)
						{
							targetWithoutDino = zoo;
						}
					}
					this.windowManager.Add("houseDialogs", targetWithDino == null ? targetWithoutDino : targetWithDino);
					this.next.turnOn();
				}
					break;
				case 2016:
				{
					if (this.dbManager.socialHub.myFriendList.Count <= 0)
					{
						this.windowManager.Add("menuDialogs", MenuDialogEntry.friend, FriendDialog.FriendPages.recommand);
					}
					else
					{
						this.windowManager.Add("menuDialogs", MenuDialogEntry.friend, FriendDialog.FriendPages.list);
					}
					
					this.next.turnOn();
				}
					break;
				case 2017:
				case 2018:
				case 2022:
				{
					this.windowManager.Add("houseDialogs", this.tribalManager.houseManager.evoWorkshop);
					this.next.turnOn();
				}
					break;
				case 2021:
				{ 
					// Only pans the camera to the stop sign's x at height 2 and raises exit, so
					// the dialog closes and the stack is cleared.
					this.cameraCtrl.moveTo(new Vector2(tribalManager.houseManager.stopSign.transform.position.x, 2.0f), false);
					this.exit.turnOn();
				}
					break;
				case 2026:
				{
					// Prefers the highest-level egg tower, then a space tower. With neither, the
					// camera pans to the slot after the last house when the village can still
					// expand, and the flow exits without a next entry.
					Tower tower = this.tribalManager.houseManager.getHighestLevelTower(HouseType.eggTower);
					if (tower == null)
						tower = this.tribalManager.houseManager.getHighestLevelTower(HouseType.space);
					if (tower == null)
					{
						if (tribalManager.houseManager.isExpandable())
						{
							Vector3 pos = tribalManager.houseManager.getPosition(tribalManager.houseManager.getLastHousePositionID() + 1);
							this.cameraCtrl.moveTo(pos, false);
						}
						this.exit.turnOn();
					}
					else
					{
						this.windowManager.Add("houseDialogs", tower);
						this.next.turnOn();
					}
				}
					break;
				case 2031:
					this.windowManager.Add("houseDialogs", this.tribalManager.houseManager.healingShrine);
					this.next.turnOn();
					break;
				default:
					break;
				}
				
				// The loop ends only when a branch raised next; next is raised again so
				// endControlFlow still finds it.
				if (this.next.isOn())
				{
					this.next.turnOn();
					break;
				}
			}
			else if (this.back.isOn())
			{
				this.back.turnOn();
				break;
			}
			else if (this.exit.isOn())
			{
				break;
			}

            yield return null;
        }
		this.newbieMissionDialog.close();
		this.windowManager.statusBar.show();
		this.endControlFlow();
	}
	
	private IEnumerator rankingDialogFlowControl()
	{
		this.goToMarket.reset();
		this.harvestSP.reset();
		
		this.startControlFlow();
		// The ranking dialog's open is a coroutine started without waiting, so polling begins
		// while it is still running.
		StartCoroutine(this.rankingDialog.open(this.windowManager.animationTrigger.isOn()));
        
		while (true)
		{
			if (this.goToMarket.isOn())
			{
				// goToMarket makes the market, opened on page market2, the next entry.
				this.windowManager.Add("menuDialogs", MenuDialogEntry.market, MarketDialog.MarketPages.market2);
				this.next.turnOn();
				break;
			}
			else if (this.back.isOn())
			{
				this.back.turnOn();
				break;
			}
			else if (this.exit.isOn())
			{
				break;
			}

            yield return null;
        }
        
		this.rankingDialog.close();
		this.endControlFlow();
	}
	
	private IEnumerator peopleListDialogFlowControl()
	{
		this.refillStamina.reset();
		this.goToHouse.reset();
		this.showDetail.reset();
		
		this.startControlFlow();
		
		this.peopleListDialog.open(this.windowManager.animationTrigger.isOn());
		// The status bar shows honey while the people list is open and is switched to friendly
		// points on the way out.
		this.windowManager.statusBar.setField(DatabaseManager.ItemType.honey);

		int ok;
		
		while (true)
		{
			if (this.refillStamina.isOn())
			{
				// check honey enough or not.
				if (this.dbManager.tribeInfo.honey < this.dbManager.peopleFullStaminaHoneyCost)
				{
					// A yes makes the apiary the next entry. A no continues polling without any
					// refill.
					ok = -1;
					yield return StartCoroutine(SystemDialog.yesNoDialog(this.dbManager.localeString("dialogs", "honeyCan", "notEnough"), (x) => {ok = x;}, string.Empty, string.Empty));
					
					if (ok == 1) {
						// open apiary and shop
						this.windowManager.Add("houseDialogs", this.houseManager.apiary);
						this.next.turnOn();
						break;
					}
					continue;
				}
				
				// update my stamina
				People people = this.dbManager.tribeInfo.people.Find((x) => { return (x.id == this.peopleListDialog.activatedPeopleID); });
				people.refillStamina();
				
				// update info after exchange.
				this.dbManager.tribeInfo.honey -= this.dbManager.peopleFullStaminaHoneyCost;
				
				// send request.
				StartCoroutine(this.dbManager.peopleFillStamina(new List<int>() {people.id}));
			}
			else if (this.goToHouse.isOn())
			{
				People people = this.dbManager.tribeInfo.people.Find((x) => { return (x.id == this.peopleListDialog.activatedPeopleID); });
				
				// go to heal or healing shrine.
				if (people.stamina <= 0)
				{
					this.windowManager.Add("houseDialogs", houseManager.healingShrine);
				}
				else
				{
					// A villager with stamina above 0 is shown in the house that getHouseByPeople
					// returns for it.
					House targetHouse = houseManager.getHouseByPeople(this.peopleListDialog.activatedPeopleID);
					this.windowManager.Add("houseDialogs", targetHouse);
				}
				
				this.next.turnOn();
				break;
			}
			else if (this.showDetail.isOn())
			{
				People people = this.dbManager.tribeInfo.people.Find((x) => { return (x.id == this.peopleListDialog.activatedPeopleID); });
				
				// The filter moves to -8 while the villager status dialog is nested here, with
				// switching allowed and the callback result ignored. The list is then refreshed to
				// show any edits.
				this.cameraCtrl.showFilter(-8.0f);
				yield return StartCoroutine(this.villagerStatusDialogFlowControl(people, true, (x) => {}));
				this.cameraCtrl.showFilter(-5.0f);	// revert to init setting.
				
				this.peopleListDialog.updateInfo();
			}
			else if (this.back.isOn())
			{
				this.back.turnOn();
				break;
			}
			else if (this.exit.isOn())
			{
				break;
			}
			
			yield return null;
		}
		
		this.windowManager.statusBar.setField(DatabaseManager.ItemType.friendlyPoint);
		this.peopleListDialog.close();
		this.endControlFlow();
	}

	private IEnumerator backpackDialogFlowControl()
	{
		this.startControlFlow();
		this.backpackDialog.open(this.windowManager.animationTrigger.isOn());

        while (true)
        {
			if (this.back.isOn())
			{
				this.back.turnOn();
				break;
			}
			else if (this.exit.isOn())
			{
				break;
			}

            yield return null;
        }

		this.backpackDialog.close();
		this.endControlFlow();
	}
	
	private IEnumerator dinoBookListDialogFlowContorl()
	{
		// dinoInfo opens the promote dialog for the entry the book dialog targets, looked up in
		// dinoSettings by targetID. That entry is added with true as its last argument, while the
		// market's showPromote passes false.
		this.dinoInfo.reset();
		this.startControlFlow();
		this.dinoBookListDialog.open(this.windowManager.animationTrigger.isOn());

        while (true)
        {
            if (this.dinoInfo.isOn())
            {
				DinoStaticInfoObject data = this.dbManager.dinoSettings[this.dinoBookListDialog.targetID];
				this.windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.promote, data.id, true);
				this.next.turnOn();
                break;
            }
			else if (this.back.isOn())
			{
				this.back.turnOn();
				break;
			}
			else if (this.exit.isOn())
			{
				break;
			}

            yield return null;
        }

		this.dinoBookListDialog.close();
		this.endControlFlow();
	}

	private IEnumerator dailyBonusDialogFlowControl(bool getBonus)
	{
		this.startControlFlow();
		// getBonus comes from open's param[1], and the dialog's open coroutine is not awaited.
		// Only exit and back end this flow.
		StartCoroutine(this.dailyBonusDialog.open(getBonus));
		
		while (true)
		{
			if (this.exit.isOn())
			{
				break;
			}
			else if (this.back.isOn())
			{
				this.back.turnOn();
				break;
			}
			
			yield return null;
		}

		this.dailyBonusDialog.close();
		this.endControlFlow();
	}
	
	private IEnumerator advertisementDialogFlowControl()
	{
		this.goToDesignatedDialog.reset();
		
		this.startControlFlow();
		this.advertisementDialog.open(this.windowManager.animationTrigger.isOn());
	
		while (true)
		{
			if (this.goToDesignatedDialog.isOn())
			{
				// advertisementPortal chooses the destination. A value above 10000 is passed on as
				// a store entry. 7 and 8 pan the camera to the left or right boundary and leave
				// without a next entry. Any other value is cast to WindowManager.Portal and added.
				if (advertisementDialog.advertisementPortal > 10000)
				{
					this.windowManager.Add("storeDialogs", advertisementDialog.advertisementPortal);
					this.next.turnOn();
				}
				else if (advertisementDialog.advertisementPortal == 7)
				{
					this.cameraCtrl.moveTo(Vector3.right * cameraCtrl.mouseBoundary.xMin, false);
				}
				else if (advertisementDialog.advertisementPortal == 8)
				{
					this.cameraCtrl.moveTo(Vector3.right * cameraCtrl.mouseBoundary.xMax, false);
				}
				else
				{
					this.windowManager.Add((WindowManager.Portal)(advertisementDialog.advertisementPortal));
					this.next.turnOn();
				}
				
				break;
			}
			else if (this.exit.isOn())
			{
				break;
			}
			else if (this.back.isOn())
			{
				this.back.turnOn();
				break;
			}

            yield return null;
        }
		
		this.advertisementDialog.close();
		this.endControlFlow();
	}
	
	private IEnumerator marketDialogFlowControl(MarketDialog.MarketPages defaultPage)
	{
		// Handles exchanging dino pieces, refreshing the stock for 10 soul gems and buying items,
		// and leaves for the promote dialog or a store. A continue jumps back to the top of the
		// loop without the frame yield at its end.
		this.exchangeDino.reset();
		this.refreshMarketItem.reset();
		this.buyMarketItem.reset();
		this.showPromote.reset();
		this.shop.reset();

		this.startControlFlow();
		this.marketDialog.open(this.windowManager.animationTrigger.isOn(), defaultPage);
		
		while (true)
		{
			if (this.exchangeDino.isOn())
			{
				TribalInfoObject tribeInfo = this.dbManager.tribeInfo;
				int ok = -1;
				// The dino space checks run in order. If full at the hard upper limit, the player
				// only gets a notice. If full with enough soul gems, the player is offered
				// dinoSpaceGrowthAmount more slots for dinoSpaceCost. If full without enough gems,
				// the store is offered. Below the limit none applies and the exchange proceeds.
				if (tribeInfo.dinos.Count >= tribeInfo.dinoLimit && tribeInfo.dinoLimit >= this.dbManager.dinoSpaceUpperLimit)
				{
					yield return StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "dinoSpaceFullWhenPurchaseGacha"), string.Empty)); //無窩位
					continue;
				}
				else if (tribeInfo.dinos.Count >= tribeInfo.dinoLimit && tribeInfo.soulGem >= this.dbManager.dinoSpaceCost)
				{
					yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(this.dbManager.localeString("dialogs", "confirmPurchaseDinoSpaceWhenPurchaseGacha"), this.dbManager.dinoSpaceCost, this.dbManager.dinoSpaceGrowthAmount),
				(x) => {ok = x;}, string.Empty, string.Empty));//加窩確認

					if (ok == 1) // 加窩
					{
						AnalyticsManager.gachaEvent("buyDinoSpace", "OK");
						SystemDialog.showConnectingSplash(0.0f);
						// Gems and slots change locally only after the addDinoLimit request
						// finishes, and the store event is then updated with the gems spent.
						yield return StartCoroutine(this.dbManager.addDinoLimit());
						SystemDialog.hideConnectingSplash();
						this.dbManager.tribeInfo.soulGem -= this.dbManager.dinoSpaceCost;
						this.dbManager.tribeInfo.dinoLimit += this.dbManager.dinoSpaceGrowthAmount;
						yield return StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "shop", "buyDinoPackageSucceeded"), string.Empty)); //加窩
						yield return StartCoroutine(this.dbManager.shop.updateStoreEventWithUI(false, this.dbManager.dinoSpaceCost));
					}
					else // ok != 1, dont want to add dino space.
					{
						AnalyticsManager.gachaEvent("buyDinoSpace", "NO");
					}
					continue;
				}
				else if (tribeInfo.dinos.Count >= tribeInfo.dinoLimit && tribeInfo.soulGem < this.dbManager.dinoSpaceCost)
				{
					yield return StartCoroutine(SystemDialog.yesNoDialog(this.dbManager.localeString("dialogs", "confirmGotoStoreWhenDinoSpaceFullWhilePurchaseGacha"), (x) => {ok = x;}, string.Empty, string.Empty));//直接無窩

					if (ok == 1) // 去商店
					{
						AnalyticsManager.gachaEvent("goShopWhenSpaceFull", "OK");
						// Raising shop makes a later pass leave the market for the cash store,
						// with the market re-added beneath it.
						this.shop.turnOn();
					}
					else
					{
						AnalyticsManager.gachaEvent("goShopWhenSpaceFull", "NO");
					}
					continue;
				}

                SystemDialog.showConnectingSplash();
				ItemInfoObject item = this.marketDialog.dinoPieceReadyToExchange;

                // Piece item types carry the dino ID plus 1000, so type 1025 makes dino 25. The
                // piece amount drops by dinoPiecesToDinoRate before the request.
                int dinoID = item.type - 1000;
				item.amount -= this.dbManager.dinoPiecesToDinoRate;
                DinoDynamicInfoObject created = null;
                yield return StartCoroutine(this.dbManager.createDinoByPieces(dinoID,
                (dino) => { created = dino; }));

                // A null reply leaves the tribe list unchanged, but the star check, animation and
                // book update below still run for dinoID.
                if (created != null)
                {
                    this.dbManager.tribeInfo.dinos.Add(created);
                }

                // Dinos of star level 5 or more are announced through the chat room.
                if (this.dbManager.dinoSettings[dinoID].starLevel >= 5)
                {
                    this.dbManager.chatRoom.sendMessage(new int[] {0, 1, 2}, ChatTemplate.Type.IgotAdino, new string[] {dinoID.ToString()});
                }

                SystemDialog.hideConnectingSplash();

                // do animation
                yield return StartCoroutine(this.marketDialog.dinoExchangePage.activatedItem.startExchangeAnimation());
                // The blocker stays over the market through the highlight reel and the half-second
                // pause, and is removed after the page refresh.
                this.marketDialog.enableBlocker(-7.9f);

                // A dino not yet marked in the book is marked, shown with the highlight reel and
                // counted toward mission progress.
                if (this.dbManager.dinoBookList[dinoID] == false)
                {
                    this.dbManager.dinoBookList[dinoID] = true;
                    yield return StartCoroutine(this.animManager.gachaponAnim.dinoHighlightReel(dinoID, cameraCtrl.transform.position, true));

                    this.dbManager.missionCenter.updateMissionProgress();
                }

                yield return new WaitForSeconds(0.5f);

                this.marketDialog.updateInfo();
                this.marketDialog.disableBlocker();
			}
			else if (this.refreshMarketItem.isOn())
			{
				int ok = -1;
				// A refresh costs a fixed 10 soul gems. Short of that, a yes raises shop, which a
				// later pass handles.
				if (this.dbManager.tribeInfo.soulGem < 10)
				{
					yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(this.dbManager.localeString("dialogs", "notEnoughSoulGem"), 10, this.dbManager.tribeInfo.soulGem),
					(x) => {ok = x;}, string.Empty, string.Empty));
					
					if (ok == 1) {
						this.shop.turnOn();
					}
					continue;
				}
				else
				{
					yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(this.dbManager.localeString("dialogs", "market", "refreshConfirm"), 10,
					(x) => {ok = x;}, string.Empty));
					if (ok == 1)
					{
						SystemDialog.showConnectingSplash();
						// The 10 gems are taken locally after readMarketData(true) finishes and
						// before the page refresh.
						yield return StartCoroutine(this.dbManager.readMarketData(true));
						this.dbManager.tribeInfo.soulGem -= 10;
						this.marketDialog.marketPage.updateInfo();
						SystemDialog.hideConnectingSplash();
						yield return StartCoroutine(this.dbManager.shop.updateStoreEventWithUI(false, 10));
					}
					else
					{
						continue;
					}
				}
			}
			else if (this.buyMarketItem.isOn())
			{
				MarketItemInfoObject target = this.marketDialog.marketItemToPurchase;
				// check resouce yes or no.
				int resourceType = target.resourceType;
				// The discounted price is rounded up, so 150 at discount 0.15 gives 127.5, charged
				// as 128.
				int cost = Mathf.CeilToInt((float)((decimal)target.resourceAmount * (decimal)(1 - target.discount)));

                int ok = -1;
				
				// The checks run in order and the first match decides. The order is: a formula
				// already owned; coins and soul gems both short; coins short with enough gems;
				// then soul gems, summon points, friendly points or house-of-chiefs points short.
				// Every case except coins-short-with-gems ends with continue.
				if (target.item.type >= 3510 && target.item.type < 4000 && this.dbManager.formulaList.Contains(target.item.type))
				{
					yield return StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "market", "alreadyHaveThisFormula"), string.Empty));
					continue;
				}

				//soulgem數量不足
				else if (resourceType == (int)DatabaseManager.ItemType.coin && cost > this.dbManager.tribeInfo.coin && this.dbManager.getSoulgemCost(cost) > this.dbManager.tribeInfo.soulGem)
				{
					yield return StartCoroutine(SystemDialog.yesNoDialog(
						string.Format(this.dbManager.localeString("dialogs", "notEnoughCoinNorSoulgem"), this.dbManager.getSoulgemCost(cost), this.dbManager.tribeInfo.soulGem),
						(x) => {ok = x;}, string.Empty, string.Empty));
					
					if (ok == 1) {
						this.shop.turnOn();
					}
					continue;
				}
				
				//coin數量不足
				else if (resourceType == (int)DatabaseManager.ItemType.coin && cost > this.dbManager.tribeInfo.coin)
				{
					yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(this.dbManager.localeString("dialogs", "market", "confirmPurchaseWithSoulgem"), this.dbManager.getSoulgemCost(cost),
					(x) => {ok = x;}, string.Empty));//日圓以外的購買消耗靈魂石
					
					// Accepting switches the purchase to soul gems at getSoulgemCost(cost). The
					// soul gem confirmation below then runs for that converted price.
					if (ok == 1)
					{
						resourceType = (int)DatabaseManager.ItemType.soulGem;
						cost = this.dbManager.getSoulgemCost(cost);
					}
					else
					{
						continue;
					}
				}
				else if (resourceType == (int)DatabaseManager.ItemType.soulGem && cost > this.dbManager.tribeInfo.soulGem)
				{
					yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(this.dbManager.localeString("dialogs", "notEnoughSoulGem"), cost, this.dbManager.tribeInfo.soulGem),
					(x) => {ok = x;}, string.Empty, string.Empty));
					
					if (ok == 1) {
						this.shop.turnOn();
					}
					continue;
				}
				else if (resourceType == (int)DatabaseManager.ItemType.summonPoint && cost > this.dbManager.tribeInfo.summonPoint)
				{
					yield return StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "notEnoughSP"), string.Empty));
					continue;
				}
				else if (resourceType == (int)DatabaseManager.ItemType.friendlyPoint && cost > this.dbManager.tribeInfo.friendlyPoint)
				{
					yield return StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "notEnoughFP"), string.Empty));
					continue;
				}

				//message for hocPointEvent
				else if (resourceType == (int)DatabaseManager.ItemType.hocPoint && cost > this.dbManager.tribeInfo.hocPoint)
				{
					// Plus members get a notice only. Others are offered the house-of-chiefs store
					// through hocShop.
					if (this.dbManager.tribeInfo.plus == true) {
						yield return StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "notEnoughHocP"), string.Empty));
					} else {
						yield return StartCoroutine(SystemDialog.yesNoDialog(this.dbManager.localeString("dialogs", "notPlusMember"), (x) => {ok = x;}, string.Empty, string.Empty));
						
						if (ok == 1) {
							this.hocShop.turnOn();
						}
					}
					continue;
				}

				if (resourceType == (int)DatabaseManager.ItemType.soulGem)
				{
					ok = -1;
					yield return StartCoroutine(
						SystemDialog.confirmSpendSoulgemDialog(
							string.Format(this.dbManager.localeString("dialogs", "market", "confirmPurchase"), "{0}", this.dbManager.getItemName(target.item.type)), cost, 
							(x) => {ok = x;}, string.Empty));//確認購買
					
					if (ok != 1)
					{
						continue;
					}
				}
				// Formula types 3510 to 3999 go into formulaList instead of the tribe's items.
				if (target.item.type >= 3510 && target.item.type < 4000)
				{
					this.dbManager.formulaList.Add(target.item.type);
				}
				else
				{
					target.item.addToTribe(this.dbManager.tribeInfo);
				}
				
				// The purchase request runs without waiting. The price is taken locally by adding
				// a negative amount of the resource used, and the item is marked bought before the
				// page refresh.
				StartCoroutine(this.dbManager.purchaseMarketItem(target.fieldID, resourceType));
				new ItemInfoObject(resourceType, cost * -1).addToTribe(this.dbManager.tribeInfo);
				target.bought = true;
				this.marketDialog.marketPage.updateInfo();
				
				// Only soul gem purchases update the store event, with the amount spent.
				if (resourceType == (int)DatabaseManager.ItemType.soulGem)
				{
					yield return StartCoroutine(this.dbManager.shop.updateStoreEventWithUI(false, cost));
				}
			}
			else if (this.showPromote.isOn())
			{
				// These branches replace the market's own entry with one for its current page and
				// push the target on top of it. Backing out of the target then returns to the
				// market on that page.
				this.windowManager.popLastDialog();
				this.windowManager.Add("menuDialogs", MenuDialogEntry.market, this.marketDialog.curPage);
				this.windowManager.Add("dinoDialogs", DinoDialogs.DinoDialogEntry.promote, this.marketDialog.promoteDinoID, false);
				this.next.turnOn();
				break;
			}
			else if (this.shop.isOn())
			{
				this.windowManager.popLastDialog();
				this.windowManager.Add("menuDialogs", MenuDialogEntry.market, this.marketDialog.curPage);
				this.windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.cashStore);
				this.next.turnOn();
				break;
			}
			else if (this.hocShop.isOn())
			{
				this.windowManager.popLastDialog();
				this.windowManager.Add("menuDialogs", MenuDialogEntry.market, this.marketDialog.curPage);
				this.windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.hocStore);
				this.next.turnOn();
				break;
			}
			else if (this.back.isOn())
			{
				this.back.turnOn();
				break;
			}
			else if (this.exit.isOn())
			{
				break;
			}

            yield return null;
        }

		this.marketDialog.close();
		this.endControlFlow();
	}

	/// <summary>
	/// Public and not wrapped in startControlFlow or endControlFlow: it only moves the filter to -6
	/// while its dialog is open, then back to -5. Leaving through changeInfo or exit both run the
	/// save check below.
	/// </summary>
	public IEnumerator accountResetDialogFlowControl(string defaultText, string defaulCountryName)
	{
		this.selecCountry.reset();
		this.changeInfo.reset();

		this.cameraCtrl.showFilter(-6);
		
		// 提取顏色編號
		string colorStartTag = string.Empty;
		string colorCloseTag = string.Empty;
		// The first 17 characters are taken as the opening tag, and the trailing "</color>" is
		// cut. The dialog edits only the inner text, and the same tags wrap the edited text again
		// when comparing and saving.
		if (defaultText.StartsWith("<color="))
		{
			colorStartTag = defaultText.Substring(0, 17);
			colorCloseTag = "</color>";
			defaultText = defaultText.Substring(colorStartTag.Length, defaultText.Length - colorStartTag.Length - colorCloseTag.Length);
		}

		this.accountResetDialog.open(defaultText, defaulCountryName, this.windowManager.animationTrigger.isOn());
		
		while (true)
		{
			if (this.selecCountry.isOn())
			{
				// The country picker runs nested, and polling continues after it closes.
				yield return StartCoroutine(this.selectCountryDialog.open());
			}
			else if (this.changeInfo.isOn())
			{
				break;
			}
			else if (this.exit.isOn())
			{
				break;
			}

            yield return null;
        }

		// 只有改訂才和Server聯系和改訂DB和本地
		if (colorStartTag + this.accountResetDialog.content + colorCloseTag != this.dbManager.userInfo.name ||
			this.accountResetDialog.countryName != this.dbManager.userInfo.countryName)
		{
			SystemDialog.showConnectingSplash();
			// The server receives the bare text, while the local name keeps the color tags.
			yield return StartCoroutine(this.dbManager.updateName(this.accountResetDialog.content, this.accountResetDialog.countryName));
			this.dbManager.userInfo.name = colorStartTag + this.accountResetDialog.content + colorCloseTag;
			this.dbManager.userInfo.countryName = this.accountResetDialog.countryName;
			SystemDialog.hideConnectingSplash();
		}
		
		this.accountResetDialog.close();
		this.cameraCtrl.showFilter(-5.0f);
	}
	
	private IEnumerator guildJoinDialogFlowControl()
	{
		// joinGuild applies to the dialog's target guild and marks it applied on success.
		// createGuild runs the create dialog nested. Its result 1 ends the flow with the stack
		// cleared, and 2 raises goToShop so the next pass adds the cash store.
		this.joinGuild.reset();
		this.createGuild.reset();
		this.goToShop.reset();
		
		this.startControlFlow();
		this.guildJoinDialog.open(this.windowManager.animationTrigger.isOn());

		bool isAdd;
		int result;

		while (true)
		{
			if (this.joinGuild.isOn())
			{
				GuildSummaryInfoObject target = this.guildJoinDialog.target;
				isAdd = false;
				yield return StartCoroutine(this.dbManager.addBand(target.id,
				(a) => {isAdd = a;}));
				if (isAdd)
				{
					yield return StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "createGuild", "applySucceed"), string.Empty));
					target.isApplied = isAdd;
				}
				
				this.guildJoinDialog.updateInfo();
			}
			else if (this.createGuild.isOn())
			{
				this.cameraCtrl.showFilter(-6.0f);
				result = -1;
				yield return StartCoroutine(this.guildCreateDialog.open(this.windowManager.animationTrigger.isOn(), (r) =>
                                                                        {
					                                                       result = r;
				                                                       }));

				this.cameraCtrl.showFilter(-5.0f);
				if (result == 1)
				{
					break;
				}
				if (result == 2)
				{
					this.goToShop.turnOn();
					continue;
				}
			}
			else if (this.goToShop.isOn())
			{
				this.windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.cashStore);
				this.next.turnOn();
				break;
			}
			else if (this.back.isOn())
			{
				this.back.turnOn();
				break;
			}
			else if (this.exit.isOn())
			{
				break;
			}

            yield return null;
        }
		
		this.guildJoinDialog.close();
		this.endControlFlow();
	}
	
	private IEnumerator oneShotMerchantDialogFlowControl(SLGpeople eventIssuer, string punchline, OneShotMerchant item)
	{
		// Driven by oneShotMerchantDialog.result rather than back or exit, which are not polled
		// here: 0 declines, 1 tries to buy, and a failed check sets the result back to -1 to wait
		// for a new choice.
		this.shop.reset();
		
		this.startControlFlow();
	
		this.oneShotMerchantDialog.open(this.windowManager.animationTrigger.isOn(), eventIssuer.villager.data, punchline, item);

		while (true)
		{
			if (this.oneShotMerchantDialog.result == 0)
			{
				// The issuing villager's current AI is told the event ended, with 0 for a decline
				// here and the resource type paid with after a purchase.
				eventIssuer.aiCtrl.getCurrentAI().uiEventEnds(0);
				break;
			}
			else if (this.oneShotMerchantDialog.result == 1)
			{
				// These are the market's payment checks without its formula and house-of-chiefs
				// cases. A shortfall that leads to the store raises shop, which the next pass
				// handles.
				int resourceType = item.resourceType;
				int cost = item.cost;
				int ok = -1;
				
				//soulgem數量不足
				if (resourceType == (int)DatabaseManager.ItemType.coin && cost > this.dbManager.tribeInfo.coin && this.dbManager.getSoulgemCost(cost) > this.dbManager.tribeInfo.soulGem)
				{
					yield return StartCoroutine(SystemDialog.yesNoDialog(
						string.Format(this.dbManager.localeString("dialogs", "notEnoughCoinNorSoulgem"), this.dbManager.getSoulgemCost(cost), this.dbManager.tribeInfo.soulGem),
						(x) => {ok = x;}, string.Empty, string.Empty));
					
					if (ok == 1) {
						this.shop.turnOn();
					}
					
					this.oneShotMerchantDialog.result = -1;
					continue;
				}
				
				//coin數量不足
				else if (resourceType == (int)DatabaseManager.ItemType.coin && cost > this.dbManager.tribeInfo.coin)
				{
					yield return StartCoroutine(SystemDialog.confirmSpendSoulgemDialog(this.dbManager.localeString("dialogs", "market", "confirmPurchaseWithSoulgem"), this.dbManager.getSoulgemCost(cost),
                            (x) => {ok = x;}, string.Empty));//日圓以外的購買消耗靈魂石
					
					if (ok == 1)
					{
						resourceType = (int)DatabaseManager.ItemType.soulGem;
						cost = this.dbManager.getSoulgemCost(cost);
					}
					else
					{
						this.oneShotMerchantDialog.result = -1;
						continue;
					}
				}
				else if (resourceType == (int)DatabaseManager.ItemType.soulGem && cost > this.dbManager.tribeInfo.soulGem)
				{
					yield return StartCoroutine(SystemDialog.yesNoDialog(string.Format(this.dbManager.localeString("dialogs", "notEnoughSoulGem"), cost, this.dbManager.tribeInfo.soulGem),
					(x) => {ok = x;}, string.Empty, string.Empty));
					
					if (ok == 1) {
						this.shop.turnOn();
					}
					
					this.oneShotMerchantDialog.result = -1;
					continue;
				}
				else if (resourceType == (int)DatabaseManager.ItemType.summonPoint && cost > this.dbManager.tribeInfo.summonPoint)
				{
					yield return StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "notEnoughSP"), string.Empty));
					this.oneShotMerchantDialog.result = -1;
					continue;
				}
				else if (resourceType == (int)DatabaseManager.ItemType.friendlyPoint && cost > this.dbManager.tribeInfo.friendlyPoint)
				{
					yield return StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "notEnoughFP"), string.Empty));
					this.oneShotMerchantDialog.result = -1;
					continue;
				}

				// Item IDs 3510 to 3999 count as formulas. One is added once; a duplicate is not
				// added again.
				if (3510 <= item.itemID && item.itemID < 4000)
				{
					// The formula is added only if formulaList lacks it, so buying a duplicate
					// still charges but adds nothing.
					if (this.dbManager.formulaList.FindIndex((x)=>{return x == item.itemID;}) < 0)
					{
						this.dbManager.formulaList.Add(item.itemID);
					}
				}
				else
				{
					new ItemInfoObject(item.itemID, item.amount).addToTribe(this.dbManager.tribeInfo);
				}
				// Takes the price by adding a negative amount of the resource actually used, which
				// is soul gems when the coin price was converted.
				new ItemInfoObject(resourceType, cost * -1).addToTribe(this.dbManager.tribeInfo);
				eventIssuer.aiCtrl.getCurrentAI().uiEventEnds(resourceType);
				break;
			}
			else if (this.shop.isOn())
			{
				this.windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.cashStore);
				this.next.turnOn();
				break;
			}

            yield return null;
        }
		this.oneShotMerchantDialog.close();
		this.endControlFlow();
	}
	
	private IEnumerator houseOfChiefsDialogFlowControl()
	{
		// Pans the camera to the house of chiefs and waits out the move. A non-member is offered
		// the store through windowManager.open, and the coroutine ends before startControlFlow, so
		// no flow state changes.
		float eta = this.cameraCtrl.moveTo(houseManager.houseOfChiefs.transform.position, false);
		if (eta > 0f)
		{
			yield return new WaitForSeconds(eta);
		}

		if (!dbManager.isHocMember())
		{
			string message = this.dbManager.localeString("dialogs", "hoc", "expired") + "<p>" + this.dbManager.localeString("dialogs", "hoc", "renewal");

			int result = -1;
			yield return StartCoroutine(SystemDialog.yesNoDialog(message,
				(r)=> { result = r;},
				this.dbManager.localeString("dialogs", "goToBuy"),
				this.dbManager.localeString("dialogs", "nextTime")));
			
			if(result == 1){
				this.windowManager.open("storeDialogs", StoreDialogs.StoreDialogEntry.hocStore);
			}

			yield break;
		}
		this.startControlFlow();
		
		// LIMIT: 30 min refresh in page 1
		DinoDynamicInfoObject oldDinoInHoc = null;
		DinoDynamicInfoObject newDinoInHoc = null;

		// When the dialog allows a refresh, the dino placed in the house is recorded and HOC data
		// is reread. The soul experience it gained in between is credited to the newbie mission.
		if (this.houseOfChiefsDialog.couldRefresh())
        {
			DinoDynamicInfoObject dinoInHoc = this.houseOfChiefsDialog.findDinoInHOC();
			if (dinoInHoc != null && this.dbManager.hocPlaceDino != null && dinoInHoc.id != this.dbManager.hocPlaceDino.id) {
				// dbManager.hocPlaceDino 過24h 自動更新導致仍是顯示舊龍的問題，因此找UI上的龍
				// dbManager.hocPlaceDino is not update after 24 hours. so we check HOC dialog find dino first.
				oldDinoInHoc = dinoInHoc;
			} else {
				oldDinoInHoc = this.dbManager.hocPlaceDino;
			}
			
			SystemDialog.showConnectingSplash();
            yield return StartCoroutine(dbManager.readHOCInfo());
			SystemDialog.hideConnectingSplash();

			// The refresh time stamp is set from DatabaseManager.now after each read, here and in
			// the hocRefresh branch.
			this.houseOfChiefsDialog.refreshTimeStamp = DatabaseManager.now;
			newDinoInHoc = this.houseOfChiefsDialog.findDinoInHOC();

			if (oldDinoInHoc != null && newDinoInHoc != null) {

				if (oldDinoInHoc.soulLevel == newDinoInHoc.soulLevel) {
					// If the level is unchanged, the exp gained is the difference of both values.
					dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieDinoSoulExp, newDinoInHoc.soulExp - oldDinoInHoc.soulExp);
				} else {
					// Across level-ups, the gain is the rest of the old level, plus the full
					// limits of the levels in between, plus the new level's experience. Example:
					// old level 3 at 40 of 100, level 4 limit 150 and new level 5 at 30 give 60 +
					// 150 + 30 = 240.
					int top = oldDinoInHoc.getSoulExpLimit() - oldDinoInHoc.soulExp;
					int bottom = newDinoInHoc.soulExp;
					int center = 0;
					for (int i = oldDinoInHoc.soulLevel + 1; i <= newDinoInHoc.soulLevel - 1; i++) {
						// Each in-between limit comes from a copy of the old dino set to that
						// level, so getSoulExpLimit is read per level.
						DinoDynamicInfoObject temp = new DinoDynamicInfoObject(oldDinoInHoc);
						temp.soulLevel = i;
						center += temp.getSoulExpLimit();
					}
					dbManager.missionCenter.updateMissionProgress(MissionCenter.MissionGroup.newbieDinoSoulExp, top + center + bottom);
				}
			}
		}

		this.houseOfChiefsDialog.open(this.windowManager.animationTrigger.isOn());
		this.windowManager.statusBar.setField(DatabaseManager.ItemType.hocPoint);
		
		// do this in flowControl.
		if (oldDinoInHoc != null && newDinoInHoc != null)
		{
			// With both dinos known, the new one is stored and the info dialog animates from the
			// old state to the new one.
			dbManager.hocPlaceDino = newDinoInHoc;
			dbManager.updateMemberData();

			HocDinoInfoDialog.getRunTime().setCurrentDinoInfo(oldDinoInHoc);
			yield return StartCoroutine(HocDinoInfoDialog.getRunTime().animateDinoInfo(newDinoInHoc));
		}
		
		// The HOC triggers are reset only after the opening animation, right before the loop.
		this.hocRemoveDino.reset();
		this.hocPutDino.reset();
		this.hocAssist.reset();
		this.hocLog.reset();
		this.hocMarket.reset();
		this.hocRefresh.reset();
		this.hocEnhance.reset();
		this.hocDinoInfo.reset();
		this.hocBuyTime.reset();
		this.hocInfo.reset();
		this.hocExpiryOut.reset();
		
		while (true)
		{
			// Runs on every pass, before any trigger is checked.
			this.houseOfChiefsDialog.updateInFlowControl();
			
			if (this.hocExpiryOut.isOn()) {
				yield return StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "hoc", "expired"), this.dbManager.localeString("dialogs", "confirm")));
				break;
			}
			else if (this.hocAssist.isOn())
			{
				this.houseOfChiefsDialog.changePage(HouseOfChiefsDialog.PageType.Assistance);
			}
			else if (this.hocLog.isOn())
			{
				this.houseOfChiefsDialog.changePage(HouseOfChiefsDialog.PageType.AssistedLog);
			}
			else if (this.hocMarket.isOn())
			{
				this.windowManager.Add("menuDialogs", MenuDialogEntry.market, MarketDialog.MarketPages.hocPage);
				this.next.turnOn();
				// animationTrigger is raised too, and flows pass its state to their dialog's open.
				this.windowManager.animationTrigger.turnOn();
				break;
			}
			else if (this.hocRefresh.isOn())
			{
				// A manual refresh rereads the data, restarts the refresh time stamp and stores
				// whichever dino is now in the house, which may be null.
				SystemDialog.showConnectingSplash();
				yield return StartCoroutine(dbManager.readHOCInfo());
				SystemDialog.hideConnectingSplash();
				
				// 每次刷新就清30 min
				this.houseOfChiefsDialog.refreshTimeStamp = DatabaseManager.now;
				
				newDinoInHoc = this.houseOfChiefsDialog.findDinoInHOC();
				dbManager.hocPlaceDino = newDinoInHoc;
				dbManager.updateMemberData();
				
				if (newDinoInHoc != null)
				{
					yield return StartCoroutine(HocDinoInfoDialog.getRunTime().animateDinoInfo(newDinoInHoc));
				}
				
				this.houseOfChiefsDialog.updateInfo();
			}
			else if (this.hocBuyTime.isOn())
			{
				this.windowManager.Add("storeDialogs", StoreDialogs.StoreDialogEntry.hocStore);
				this.next.turnOn();
				break;
			}
			else if (this.hocInfo.isOn())
			{
				yield return StartCoroutine(this.houseOfChiefsDialog.openHocInfoDialog());
			}
			else if (this.hocDinoInfo.isOn())
			{
				if (this.houseOfChiefsDialog.assistTargetInfo != null)
				{
					// The info dialog gets a temporary tribe made of the assisted dino and its
					// equipped dinos, plus an empty guild summary. Both are cleared after the
					// dialog closes.
					this.cameraCtrl.showFilter(-6.0f);
					
					DinoDynamicInfoObject dino = this.houseOfChiefsDialog.assistTargetInfo.dino;
					
					TribalInfoObject tribalInfo = new TribalInfoObject();
					tribalInfo.dinos.Add(dino);
					for (int i = 0; i < this.houseOfChiefsDialog.assistTargetInfo.equipDinos.Count; i++) {
						tribalInfo.dinos.Add(this.houseOfChiefsDialog.assistTargetInfo.equipDinos[i]);
					}
					
					windowManager.dinoDialogs.dinoInfoDialog.setTargetInfo(tribalInfo, new GuildSummaryInfoObject());
					yield return StartCoroutine(windowManager.dinoDialogs.dinoInfoDialog.open(this.houseOfChiefsDialog.assistTargetInfo.dino));
					windowManager.dinoDialogs.dinoInfoDialog.setTargetInfo(null, null);
					
					this.cameraCtrl.showFilter(-5.0f);
				}
			}
			else if (this.hocEnhance.isOn())
			{
				if (this.houseOfChiefsDialog.assistTargetInfo != null)
				{
					HouseOfChiefsAssistInfoObject assistInfo = this.houseOfChiefsDialog.assistTargetInfo;
					// The target is cleared before the request, and afterwards it is removed from
					// hocAssistanceList whatever the reply.
					this.houseOfChiefsDialog.assistTargetInfo = null;
					
					int memberId = assistInfo.memberId;
					int dinoId = assistInfo.dino.id;
					
					SystemDialog.showConnectingSplash();
					
					bool isAssistTargetSLVup = false;
					int resultType = -1;
					
					yield return StartCoroutine(this.dbManager.assistSoulExp(memberId, dinoId, (bool isTargetSLVup, int type) =>{
						isAssistTargetSLVup = isTargetSLVup;
						resultType = type;
					}));
					this.dbManager.hocAssistanceList.Remove(assistInfo);
					
					SystemDialog.hideConnectingSplash();
					
					string error = "NONE";
					// Codes 800 to 804 map to locale messages; such an error is shown and the
					// assist list is reread. -1 or any other code counts as success, adding
					// assistanceAddHocpoint points and one assist.
					switch (resultType) {
					case 800:
						error = this.dbManager.localeString("dialogs", "hoc", "error", "notHocMember");
						break;
					case 801:
						error = this.dbManager.localeString("dialogs", "hoc", "error", "ranOut"); // ranOut.
						break;
					case 802:
					case 803:
						error = this.dbManager.localeString("dialogs", "hoc", "error", "notInHoc"); // not in hoc.
						break;
					case 804:
						error = this.dbManager.localeString("dialogs", "hoc", "error", "slvFull"); // Slv is full.
						break;
					}

					if (resultType != -1 && error != "NONE") {
						// refresh all page
						yield return StartCoroutine(SystemDialog.confirmDialog(error, this.dbManager.localeString("dialogs", "confirm")));
						
						SystemDialog.showConnectingSplash();
						yield return StartCoroutine(this.dbManager.readCanAssistedList());
						SystemDialog.hideConnectingSplash();
					} else {
						dbManager.tribeInfo.hocPoint += dbManager.assistanceAddHocpoint;
						dbManager.tribeInfo.hocMemberInfo.assistanceNum ++;
						
						// A soul level-up is always announced. Otherwise an announcement goes out
						// when the roll is at most 0.2.
						if (isAssistTargetSLVup)
						{
							this.dbManager.chatRoom.sendMessage(new int[1] {0}, ChatTemplate.Type.hocAssistLvUp, new string[] { assistInfo.name, assistInfo.dino.staticDataID.ToString() });
						}
						else if (UnityEngine.Random.Range(0.0f, 1.0f) <= 0.2f)
						{
							this.dbManager.chatRoom.sendMessage(new int[1] {0}, ChatTemplate.Type.hocAssist, new string[] { assistInfo.name, assistInfo.dino.staticDataID.ToString() });
						}
					}
					
					this.houseOfChiefsDialog.updateInfo();
				}
			}
			else if (this.hocRemoveDino.isOn())
			{
				// Removal sends -1 as the new dino. The dino that was in the house is then found
				// in the tribe by ID and animated.
				int dinoID = this.houseOfChiefsDialog.findDinoInHOC().id;
				SystemDialog.showConnectingSplash();
				yield return StartCoroutine(this.dbManager.changeHOCAssistedDino(-1));
				SystemDialog.hideConnectingSplash();
				
				DinoDynamicInfoObject dino = null;
				for (int i = 0; i < this.dbManager.tribeInfo.dinos.Count; i++)
				{
					if (dinoID == this.dbManager.tribeInfo.dinos[i].id)
					{
						dino = this.dbManager.tribeInfo.dinos[i];
						break;
					}
				}
				
				this.dbManager.hocPlaceDino = null;
				this.dbManager.updateMemberData();
				yield return StartCoroutine(HocDinoInfoDialog.getRunTime().animateDinoInfo(dino));
				yield return StartCoroutine(HocDinoInfoDialog.getRunTime().animateChangeDino(null));
				
				this.houseOfChiefsDialog.updateInfo();
			}
			else if (this.hocPutDino.isOn())
			{
				DinoFilter filter = DinoFilter.filterForPutInHOC();
				
				// The selection list opens only if at least one tribe dino passes
				// filterForPutInHOC; otherwise the player gets a notice.
				bool atLeastOne = false;
				
				for (int i = 0; i < this.dbManager.tribeInfo.dinos.Count; i++)
				{
					DinoDynamicInfoObject d = this.dbManager.tribeInfo.dinos[i];
					if (filter.test(d))
					{
						atLeastOne = true;
						break;
					}
				}
				
				if (atLeastOne)
				{
					// The stack is locked while the list is open over this dialog. The list and
					// info dialogs move to z -2 and -3, and their old positions are restored
					// afterwards.
					this.windowManager.lockStack();
					this.windowManager.open("dinoDialogs", DinoDialogs.DinoDialogEntry.dinoList, DinoListDialog.DinoListDialogAction.select1, filter,
					                        this.dbManager.localeString("dialogs", "hoc", "selectDino"), new int[0]);
					
					DinoListDialog dinoListDialog = this.windowManager.dinoDialogs.dinoListDialog;
					DinoInfoDialog dinoInfoDialog = this.windowManager.dinoDialogs.dinoInfoDialog;
					
					Vector3 dinoListTemp = dinoListDialog.transform.localPosition;
					dinoListDialog.transform.localPosition = new Vector3(dinoListTemp.x, dinoListTemp.y, -2.0f);
					Vector3 dinoInfoTemp = dinoInfoDialog.transform.localPosition;
					dinoInfoDialog.transform.localPosition = new Vector3(dinoInfoTemp.x, dinoInfoTemp.y, -3.0f);
					
					// The list's result stays -1 until the player decides. Each frame, the filter
					// sits 0.1 past the z of the info dialog when it is showing, else of the list.
					while (dinoListDialog.result == -1)
					{
						if (!dinoInfoDialog.isHiding())
							this.cameraCtrl.showFilter(dinoInfoDialog.transform.position.z + 0.1f);
						else
							this.cameraCtrl.showFilter(dinoListDialog.transform.position.z + 0.1f);
						
						yield return null;
					}
					this.cameraCtrl.hideFilter();
					dinoListDialog.transform.localPosition = dinoListTemp;
					dinoInfoDialog.transform.localPosition = dinoInfoTemp;
					this.windowManager.unlockStack();
					
					if (dinoListDialog.result == 1)
					{
						// A selection (result 1) pops the list's entry that windowManager.open
						// pushed.
						this.windowManager.popLastDialog();
						
						int newDinoID = dinoListDialog.selectedDino[0];
						
						// LIMIT: if dino is in Zoo, we cant put him in HOC unless he's going to get transfered
						bool isSelectDinoInZoo = false;
						for (int i = 0; i < this.dbManager.tribeInfo.dinos.Count; i++)
						{
							if (newDinoID == this.dbManager.tribeInfo.dinos[i].id)
							{
								if (this.dbManager.tribeInfo.dinos[i].dinoZooID > 0)
								{
									isSelectDinoInZoo = true;
									break;
								}
							}
						}
						
						// confirm
						if (isSelectDinoInZoo)
						{
							int result = -1;
							yield return this.dbManager.StartCoroutine(SystemDialog.yesNoDialog(
								this.dbManager.localeString("dialogs", "hoc", "dinoInZoo"),
								(r) => { result = r;},string.Empty,string.Empty));
							// Declining raises hocPutDino again, so the next pass reopens the
							// selection list.
							if (result != 1) {
								this.hocPutDino.turnOn();
								continue;
							}
						}
						
						// The previous occupant's ID is read before the change so it can be
						// animated afterwards.
						DinoDynamicInfoObject old = this.houseOfChiefsDialog.findDinoInHOC();
						int oldDinoID = (old == null) ? -1 : old.id;
						
						// send to server
						SystemDialog.showConnectingSplash();
						yield return StartCoroutine(this.dbManager.changeHOCAssistedDino(newDinoID));
						SystemDialog.hideConnectingSplash();
						
						// show old
						if (oldDinoID != -1)
						{
							DinoDynamicInfoObject oldDino = null;
							for (int i = 0; i < this.dbManager.tribeInfo.dinos.Count; i++)
							{
								if (oldDinoID == this.dbManager.tribeInfo.dinos[i].id)
								{
									oldDino = this.dbManager.tribeInfo.dinos[i];
									break;
								}
							}
							yield return StartCoroutine(HocDinoInfoDialog.getRunTime().animateDinoInfo(oldDino));
						}
						
						// show new
						DinoDynamicInfoObject newDino = null;
						for (int i = 0; i < this.dbManager.tribeInfo.dinos.Count; i++)
						{
							if (newDinoID == this.dbManager.tribeInfo.dinos[i].id)
							{
								newDino = this.dbManager.tribeInfo.dinos[i];
								// The new dino is flagged as in the house, released from its
								// villager and moved out of its zoo if it had one.
								newDino.isInHOC = true;
								newDino.releaseVillager();
								
								// force moveOut dino from Zoo.
								if (newDino.dinoZooID > 0)
								{
									GameObject managers = GameObject.Find("Managers"); // LIMIT: cant do it in dialog without singleton
									if (managers != null)
									{
										TribalManager tribalManager = managers.GetComponent<TribalManager>();
										tribalManager.zooManager.zoos.Find((x) => { return x.id == newDino.dinoZooID; }).moveOutDino();
									}
								}
								
								break;
							}
						}
						// If the ID was not found in the tribe, newDino stays null and is stored
						// as null.
						this.dbManager.hocPlaceDino = newDino;
						this.dbManager.updateMemberData();
						yield return StartCoroutine(HocDinoInfoDialog.getRunTime().animateChangeDino(newDino));
						
						this.houseOfChiefsDialog.updateInfo();
					}
				}
				else
				{
					yield return StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "hoc", "noDinoSelectable"), this.dbManager.localeString("dialogs", "confirm")));
				}
			}
			else if (this.back.isOn())
			{
				this.back.turnOn();
				break;
			}
			else if (this.exit.isOn())
			{
				break;
			}

			yield return null;
		}
		
		this.houseOfChiefsDialog.close();
		this.windowManager.statusBar.setField(DatabaseManager.ItemType.friendlyPoint);
		this.endControlFlow();
	}
    
	
	private IEnumerator exchangeSerialNumberFlowControl()
	{
		this.startControlFlow();
		this.exchangeSNDialog.open(this.windowManager.animationTrigger.isOn());
        while (true)
        {
			if (this.exchangeCode.isOn())
			{
				// test word.
				string code = this.exchangeSNDialog.inputBox.content;
				
				// The code is checked locally with WordFilter.isValidForSN before any request. A
				// failing code shows a notice and keeps the dialog open.
				if (!WordFilter.isValidForSN(code))
				{
					yield return base.StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "exchange", "invaild"), string.Empty));
				}
				else
				{
					// send to server to get exchanger.
					DBCreceiveExchangeCode receiveExchangeCode = null;
					SystemDialog.showConnectingSplash();
					yield return base.StartCoroutine(this.dbManager.receiveExchangeCode(code, (DBCreceiveExchangeCode dbc)=>{receiveExchangeCode = dbc;}));
	                
					// A redeemed code refreshes the mailbox, tells the player to check mail and
					// ends the flow with the stack cleared. A rejection shows the server's
					// message, and the dialog stays open.
					if (receiveExchangeCode.isSuccess)
					{
						// update mail number
						yield return base.StartCoroutine(this.dbManager.mailbox.fetchMail());
						
						// show confirm
						SystemDialog.hideConnectingSplash();
						yield return base.StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "checkMailForReward"), string.Empty));
						break;
					}
					else
					{
						SystemDialog.hideConnectingSplash();
						yield return base.StartCoroutine(SystemDialog.confirmDialog(receiveExchangeCode.getErrorMessage(), string.Empty));
					}
				}
			}
			else if (this.back.isOn())
			{
				this.back.turnOn();
				break;
			}
			else if (this.exit.isOn())
			{
				break;
			}

			yield return null;
		}

		this.exchangeSNDialog.close();
		this.endControlFlow();
	}
	
	// 打開村民狀態視窗，不可切換村民，也不理會回傳結果
	public IEnumerator villagerStatusDialogFlowControl(People people)
	{
		// Runs the full flow with switching disabled and a callback that does nothing.
		yield return StartCoroutine(this.villagerStatusDialogFlowControl(people, false, (x) => {}));
	}
	
	// 可讓外部傳入不同的villager什麼都可控制，使用者回來的時候告訴你是否打開PeopleListDialog
	public IEnumerator villagerStatusDialogFlowControl(People people, bool allowSwitchVillager, System.Action<bool> openPeopleListDialog)
	{
		// Runs without startControlFlow or endControlFlow, so it can nest inside another flow. The
		// callback gets true only when the player chose the people list.
		this.villagerEditNickname.reset();
		this.closeVillagerStatusDialog.reset();
		this.openPeopleListFromVillagerStatusDialog.reset();
		this.equipPeopleEquipments.reset();

		bool turnOnOpenPeopleListDialog = false;
		this.villagerStatusDialog.open(this.windowManager.animationTrigger.isOn(), people, allowSwitchVillager);

		while (true)
		{
			// change people's nickname
			if (this.villagerEditNickname.isOn())
			{
				string result = people.nickname;
				// The input allows up to 16 characters. An invalid word is reported and reverts to
				// the old nickname, and the server is told only when the name actually changed.
				yield return StartCoroutine(SystemDialog.inputDialog(this.dbManager.localeString("dialogs", "villagerStatus", "rename"), people.nickname, TouchScreenKeyboardType.Default, 16, (r) => { result = r; }));
				
				if (!WordFilter.isValid(result))
				{
					yield return StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "invalidWord"), string.Empty));
					result = people.nickname;
				}
				
				if (result != people.nickname)
				{
					people.nickname = result;
					StartCoroutine(this.dbManager.updatePeopleNickname(people));
					this.villagerStatusDialog.updateInfo();
				}
			}
			// equip people's equipment
			else if (this.equipPeopleEquipments.isOn())
			{
				// The confirmation is asked until it is accepted once. askPlayerConfirmEquip then
				// stays true for every later villager.
				if (!this.askPlayerConfirmEquip)
				{
					int result = -1;
					yield return StartCoroutine(SystemDialog.yesNoDialog(this.dbManager.localeString("dialogs", "villagerStatus", "confirmEquip"), (r) => {result = r;}, string.Empty, string.Empty));
					
					if (result != 1)
						continue;
					
					this.askPlayerConfirmEquip = true;
				}

				yield return StartCoroutine(this.villagerStatusDialog.equipAnim());
			}
			else if (this.openPeopleListFromVillagerStatusDialog.isOn())
			{
				// Unsaved changes need a yes before leaving, and a no keeps the dialog open.
				if (this.villagerStatusDialog.isAnythingChanged)
				{
					int result = -1;
					yield return StartCoroutine(SystemDialog.yesNoDialog(this.dbManager.localeString("dialogs", "villagerStatus", "notEquipped"), (r) => {result = r;}, string.Empty, string.Empty));
					
					if (result != 1)
						continue;
				}
				
				turnOnOpenPeopleListDialog = true;
				break;
			}
			else if (this.closeVillagerStatusDialog.isOn())
			{
				if (this.villagerStatusDialog.isAnythingChanged)
				{
					int result = -1;
					yield return StartCoroutine(SystemDialog.yesNoDialog(this.dbManager.localeString("dialogs", "villagerStatus", "notEquipped"), (r) => {result = r;}, string.Empty, string.Empty));
					
					if (result != 1)
						continue;
				}
				
				break;
			}

            yield return null;
        }

		this.villagerStatusDialog.close();
		// Reports the choice only after the dialog has closed.
		openPeopleListDialog(turnOnOpenPeopleListDialog);
	}
}

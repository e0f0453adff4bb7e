/*
 * WindowManager keeps the UI's dialog history as a stack of WindowParam entries, each pairing a
 * dialog handler with the arguments it is opened with. Callers reach the component on the
 * "UILayer" object through getRuntime and call initialize once to set up the handlers and
 * navigation bars assigned in the scene. Dialogs are requested by handler name or by a Portal
 * value, and createParamSet turns either one into an entry. open shows the dialog and pushes its
 * entry, Add and insert only record entries, and openLastDialog and popLastDialog work on the top
 * entry. lockStack protects the lower part of the stack from clearStack.
 */
using UnityEngine;
using System.Collections.Generic;
using CoroutineUtility;

public class WindowManager : MonoBehaviour
{
	/// <summary>
	/// Cached instance returned by getRuntime. It stays null until a "UILayer" object carrying this
	/// component exists.
	/// </summary>
	private static WindowManager currentRuntime = null;

    /// <summary>
    /// Pixel size of the debug status box drawn in OnGUI.
    /// </summary>
    private const int wmStatusW = 250;
    private const int wmStatusH = 60;
	
	private TribalManager tribalManager;
	private SLGpeopleManager slgPeopleManager;
	
	[Header("---- Dialog Handlers ------------------------------")]
	public HouseDialogs houseDialogs;
    public MenuDialogs menuDialogs;
    public PvEDialogs pveDialogs;
    public NationWarDialogs nationWarDialogs;
    public GuildDialogs guildDialogs;
    private DinoDialogs _dinoDialogs;
    /// <summary>
    /// Built on first read: the prefab is loaded from Resources, placed under the center anchor at
    /// local z -0.20 and then initialized. Later reads return the same instance. Because
    /// getDialogControlByString reads this property, looking up "dinoDialogs" by name also builds
    /// the prefab.
    /// </summary>
    public DinoDialogs dinoDialogs
    {
        get
        {
            if (_dinoDialogs == null)
            {
                _dinoDialogs = Instantiate(Resources.Load<Transform>("UI/DinoDialog/DinoDialogs")).GetComponent<DinoDialogs>();
                _dinoDialogs.transform.parent = center;
                _dinoDialogs.transform.localPosition = new Vector3(0, 0, -0.20f);
                _dinoDialogs.initialize();
            }
            return _dinoDialogs;
        }
    }
    private PvPDialogs _pvpDialogs;
    /// <summary>
    /// Lazily built on first read, in the same way as dinoDialogs.
    /// </summary>
    public PvPDialogs pvpDialogs
    {
        get
        {
            if (_pvpDialogs == null)
            {
                _pvpDialogs = Instantiate(Resources.Load<Transform>("UI/PvPDialog/PvPDialogs")).GetComponent<PvPDialogs>();
                _pvpDialogs.transform.parent = center;
                _pvpDialogs.transform.localPosition = new Vector3(0, 0, -0.20f);
                _pvpDialogs.initialize();
            }
            return _pvpDialogs;
        }
    }
    private StoreDialogs _storeDialogs;
    /// <summary>
    /// Lazily built on first read, in the same way as dinoDialogs.
    /// </summary>
    public StoreDialogs storeDialogs
    {
        get
        {
            if (_storeDialogs == null)
            {
                _storeDialogs = Instantiate(Resources.Load<Transform>("UI/StoreDialog/StoreDialogs")).GetComponent<StoreDialogs>();
                _storeDialogs.transform.parent = center;
                _storeDialogs.transform.localPosition = new Vector3(0, 0, -0.20f);
                _storeDialogs.initialize();
            }
            return _storeDialogs;
        }
    }
	private ChatDialogs _chatDialogs;
	/// <summary>
	/// Lazily built on first read, in the same way as dinoDialogs.
	/// </summary>
	public ChatDialogs chatDialogs
	{
		get
		{
			if( _chatDialogs == null )
			{
				_chatDialogs = Instantiate(Resources.Load<Transform>("UI/MenuDialog/ChatDialogs")).GetComponent<ChatDialogs>();
                _chatDialogs.transform.parent = center;
                _chatDialogs.transform.localPosition = new Vector3(0, 0, -0.20f);
                _chatDialogs.initialize();
			}
			return _chatDialogs;
		}
	}
	
	[Header("---- Navigation Bars ------------------------------")]
	public StatusBar statusBar;
	public NaviBars naviBars;
	public PvEnaviBar pveNaviBars;
	public GuildNaviBar guildNaviBars;
	public NationWarNaviBar nationWarNaviBars;
	
	[Header("---- UI Anchors -----------------------------------")]
	public Transform center;
	public Transform topLeft;
	public Transform top;
	public Transform topRight;
	public Transform right;
	public Transform bottomRight;
	public Transform bottom;
	public Transform bottomLeft;
	public Transform left;

    /// <summary>
    /// Number of bottom stack entries that clearStack keeps. A value of 0 means none are protected.
    /// </summary>
    int stackBottomOverride = 0;

    /// <summary>
    /// The explicit values leave gaps. shop is 3 and productEvoItem is 10, so 2 and 9 match no
    /// member. nowhere, guild and nationWar have no case in createParamSet(Portal), so they produce
    /// no entry.
    /// </summary>
    public enum Portal
    {
        market,
        gacha,
        shop = 3,
        cashStore,
        tokenStore,
        nowhere,
        guild,
        nationWar,
        productEvoItem = 10,
        craftRune,
        forgeBattleItem,
        dinoLab,
        houseOfChiefs,

    };
    
    /// <summary>
    /// open turns this trigger on when it pushes onto an empty stack and resets it when it pushes
    /// onto a non-empty one.
    /// </summary>
    public CoroutineUtility.Trigger animationTrigger = new CoroutineUtility.Trigger();
    /// <summary>
    /// The last element is the current (top) dialog.
    /// </summary>
    List<WindowParam> windowStack = new List<WindowParam>(); 
	
	/// <summary>
	/// The name lookup runs only while the cache is empty. If "UILayer" is missing, this returns
	/// null and searches again on the next call.
	/// </summary>
	public static WindowManager getRuntime()
	{
		if ( currentRuntime == null )
		{
			GameObject g = GameObject.Find("UILayer");
			if ( g != null )
			{
				currentRuntime = g.GetComponent<WindowManager>(); 
			}
		}
		return currentRuntime;
	}
	
	/// <summary>
	/// Handlers are null-checked, so any left unassigned in the scene are skipped. The four lazily
	/// built handlers are not initialized here. If "Managers" is not found, naviBars receives a
	/// null tribalManager.
	/// </summary>
	public void initialize()
	{
		// fetching the manager objects
		GameObject managers = GameObject.Find("Managers");
		if ( managers != null )	
		{
			tribalManager = managers.GetComponent<TribalManager>();
			slgPeopleManager = managers.GetComponent<SLGpeopleManager>();
		}
		
		if ( houseDialogs != null )		houseDialogs.initialize();
		if ( menuDialogs != null )		menuDialogs.initialize();
		if ( pveDialogs != null )		pveDialogs.initialize();
		if ( nationWarDialogs != null )		nationWarDialogs.initialize();
		if ( guildDialogs != null )		guildDialogs.initialize();
		
		if ( statusBar != null )		statusBar.initialize();
		if ( naviBars != null )			naviBars.initialize(this, tribalManager);
		if ( pveNaviBars != null )		pveNaviBars.initialize(this);
		if ( guildNaviBars != null )	guildNaviBars.initialize(this);
		if ( nationWarNaviBars != null )	nationWarNaviBars.initialize(this);
	}
	
	/// <summary>
	/// An unknown name yields an entry with a null target, which open ignores.
	/// </summary>
	public void open( string dialogName, params object[] param)
	{
		WindowParam ws = createParamSet(dialogName, param);
		open(ws);
	}
	
	public void open( Portal p )
	{
		WindowParam ws = createParamSet(p);
		open(ws);
	}
	
	/// <summary>
	/// Only entries whose target is a DialogEntries are shown. The null entry a Portal without a
	/// case produces is skipped here. The entry is pushed after the dialog opens, so the stack
	/// count seen while opening still excludes it.
	/// </summary>
	void open (WindowParam w)
	{
		if(w != null && w.targetDialog is DialogEntries )
		{
			// Example: opening the first dialog on an empty stack turns the trigger on, and
			// opening a second one on top resets it.
			if( windowStack.Count == 0)
			{
				animationTrigger.turnOn();
			}else{
				animationTrigger.reset();
			}

            if (slgPeopleManager != null)
            {
                slgPeopleManager.clearGossiping();
            }
			
            (w.targetDialog as DialogEntries).open(w.param);
			
			windowStack.Add( w );
		}
	}
	
	/// <summary>
	/// Reshows the top entry with its stored parameters without changing the stack. Does nothing on
	/// an empty stack.
	/// </summary>
	public void openLastDialog()
	{
		if( windowStack.Count > 0 )
		{
			WindowParam w = windowStack[windowStack.Count-1];
			(w.targetDialog as DialogEntries).open(w.param);
		}
	}
    /// <summary>
    /// Removes and returns the top entry without showing the entry below it. On an empty stack it
    /// returns an entry with a null target instead of null, so callers can read targetDialog
    /// directly.
    /// </summary>
    public WindowParam popLastDialog()
    {
        if (windowStack.Count < 1)
        {
            return new WindowParam(null, null);
        }

        WindowParam w = windowStack[windowStack.Count - 1];

        windowStack.RemoveAt(windowStack.Count - 1);

        return w;
    }

	/// <summary>
	/// Records an entry without opening it. Unknown names are dropped because their target is not a
	/// DialogEntries.
	/// </summary>
	public void Add( string dialogName, params object[] param)
	{
		WindowParam w = createParamSet(dialogName, param);
		if (w.targetDialog is DialogEntries )
		{
			windowStack.Add(w);
		}
	}
	
	public void Add( Portal p )
	{
        // These three portals have no case in createParamSet and would yield null anyway.
        if ( p == Portal.nowhere || p == Portal.guild || p == Portal.nationWar)
        {
            return;
        }
		WindowParam w = createParamSet(p);
		if (w != null && w.targetDialog is DialogEntries )
		{
            windowStack.Add(w);
		}
	}
	
	public void insert( string dialogName, params object[] param)
	{
		WindowParam w = createParamSet(dialogName, param);
		if (w.targetDialog is DialogEntries )
		{ 
            // The new entry goes just under the current top. Example: [A,B,C] has count 3, so idx
            // is 2 and the result is [A,B,X,C]. With [A], idx is 0 and the result is [X,A]. An
            // empty stack becomes [X].
            int idx = (windowStack.Count <= 1) ? 0 : windowStack.Count - 1;
			windowStack.Insert(idx, w);
		}
	}
	
	public void insert( Portal p )
	{
        if (p == Portal.nowhere || p == Portal.guild || p == Portal.nationWar)
        {
            return;
        } 
		WindowParam w = createParamSet(p);
		if (w != null && w.targetDialog is DialogEntries )
		{ 
            int idx = (windowStack.Count <= 1) ? 0 : windowStack.Count - 1;
			windowStack.Insert(idx, w);
		}
	}
	
	public void showNaviBars()
	{
		if ( naviBars != null )			naviBars.show();
		if ( pveNaviBars != null )		pveNaviBars.show();
		if ( guildNaviBars != null )	guildNaviBars.show();
		if ( nationWarNaviBars != null )	nationWarNaviBars.show();
	}
	
	public void hideNaviBars()
	{
		if ( naviBars != null )			naviBars.hide();
		if ( pveNaviBars != null )		pveNaviBars.hide();
		if ( guildNaviBars != null )	guildNaviBars.hide();
		if ( nationWarNaviBars != null )	nationWarNaviBars.hide();
	}
	
	public bool isShowing()
	{
		return windowStack.Count > 0;
	}

    /// <summary>
    /// Example: locking with 2 entries, then growing the stack to 5 means clearStack removes 3
    /// entries and leaves the original 2. unlockStack returns to full clearing.
    /// </summary>
    public void lockStack()
    {
        stackBottomOverride = windowStack.Count;
    }

    public void unlockStack()
    {
        stackBottomOverride = 0;
    }
	
	public void clearStack()
	{

		// If popLastDialog has shrunk the stack to the locked count or below, the second test
		// fails and nothing is removed.
		if ( stackBottomOverride == 0 )
		{
			windowStack.Clear();
		}else if( windowStack.Count > stackBottomOverride )
		{
			windowStack.RemoveRange(
				stackBottomOverride, 
				windowStack.Count - stackBottomOverride );
		}
	}

    
	/// <summary>
	/// Matching is exact and case-sensitive. Any other string returns null.
	/// </summary>
	private object getDialogControlByString( string dialogName )
	{
		
		if ( dialogName == ("houseDialogs" ) )
		{
			return houseDialogs;
		}
		if ( dialogName == ("dinoDialogs" ) )
		{
			return dinoDialogs;
		} 
		if ( dialogName == ("pvpDialogs" ) )
		{
			return pvpDialogs;
		} 
		if ( dialogName == ("menuDialogs") )
		{
			return menuDialogs;
		} 
		if ( dialogName == ("storeDialogs" ) )
		{
			return storeDialogs;
		}
		if ( dialogName == ("pveDialogs" ) )
		{
			return pveDialogs;
		}
		if ( dialogName == ("chatDialogs" ) )
		{
			return chatDialogs;
		}
        if (dialogName == ("nationWarDialogs"))
        {
            return nationWarDialogs;
        }
        if (dialogName == ("guildDialogs"))
        {
            return guildDialogs;
        }
		
		return null;
	}

	private WindowParam createParamSet (string dialogName, params object[] param)
    {
    	return new WindowParam(getDialogControlByString(dialogName), param);
    }
	
	
	/// <summary>
	/// Several cases locate scene objects by their "(Clone)" names with GameObject.Find, so the
	/// matching building must already be instantiated when the portal is used. Portals without a
	/// case return null.
	/// </summary>
	private WindowParam createParamSet( Portal p )
    {
    	WindowParam wp = null;
		
		switch( p )
		{
		case WindowManager.Portal.market:
			wp =  new WindowParam (menuDialogs, 
							MenuDialogs.MenuDialogEntry.market, 
							MarketDialog.MarketPages.market1);
			break;
		case WindowManager.Portal.gacha:
			// The gacha portal opens the house dialog with the scene's Totem component as its
			// argument.
			wp =  new WindowParam(houseDialogs, 
							GameObject.Find("Totem(Clone)").GetComponent<Totem>());
			break;
		case WindowManager.Portal.shop:
			wp = new WindowParam (storeDialogs, 
							StoreDialogs.StoreDialogEntry.shop);
			break;
		case WindowManager.Portal.cashStore:
			wp = new WindowParam (storeDialogs, 
							StoreDialogs.StoreDialogEntry.cashStore);
			break;
		case WindowManager.Portal.tokenStore:
			wp = new WindowParam (storeDialogs, 
							StoreDialogs.StoreDialogEntry.tokenStore);
			break;
			
		case WindowManager.Portal.productEvoItem:
			// productEvoItem passes only the workshop, while craftRune and forgeBattleItem add a
			// WorkshopPages value choosing the page.
			wp = new WindowParam (houseDialogs, 
							GameObject.Find("EvoWorkshop_001(Clone)").
							GetComponent<EvoWorkshop>());						
			break;
		case WindowManager.Portal.craftRune:
			wp = new WindowParam (houseDialogs,
			                      GameObject.Find("EvoWorkshop_001(Clone)").GetComponent<EvoWorkshop>(),
			                      EvoWorkshopDialog.WorkshopPages.craftRunes);
			break;
		case WindowManager.Portal.forgeBattleItem:
			wp = new WindowParam (houseDialogs,
			                      GameObject.Find("EvoWorkshop_001(Clone)").GetComponent<EvoWorkshop>(),
			                      EvoWorkshopDialog.WorkshopPages.manufacture);
			break;
		case WindowManager.Portal.dinoLab:
			wp = new WindowParam (houseDialogs, 
			                      GameObject.Find("DinoLab(Clone)").
			                      GetComponent<DinoLab>());		
			break;
		case WindowManager.Portal.houseOfChiefs:
			wp = new WindowParam (menuDialogs, 
							MenuDialogs.MenuDialogEntry.houseOfChiefs);	
			break;			
		}

		return wp;
    }
	
	/// <summary>
	/// Debug overlay, shown only when GlobalSettings.debug is set. It displays the stack size, the
	/// name of the top dialog and the name of the one below it, or an empty string when there is
	/// none.
	/// </summary>
	void OnGUI()
    {
		if( GlobalSettings.debug)
		{
	 	    string currentDialogName = (
                windowStack.Count > 0) ? 
		        (windowStack[windowStack.Count-1].targetDialog as Object).name :
		        string.Empty;

	 	    string lastDialogName = (
                windowStack.Count > 1) ? 
		        (windowStack[windowStack.Count-2].targetDialog as Object).name :
		        string.Empty;

	        // The box spans x from Screen.width-250 to the right edge at y 255, 60 pixels tall.
	        // The three labels are indented 10 pixels and stacked at y 255, 270 and 285.
	        GUI.Box(new Rect(Screen.width - wmStatusW, 255, wmStatusW, wmStatusH), string.Empty);
	        GUI.Label(new Rect(Screen.width - wmStatusW + 10 , 255, wmStatusW - 10, wmStatusH - 15), 
	                  "WM stack size: " + windowStack.Count);
	        GUI.Label(new Rect(Screen.width - wmStatusW + 10, 270, wmStatusW - 10, wmStatusH - 30), 
	                  "Current window: " + currentDialogName);
	        GUI.Label(new Rect(Screen.width - wmStatusW + 10, 285, wmStatusW - 10, wmStatusH - 30), 
	                  "Last window: " + lastDialogName);
		}
    }
}

/*
 * Shows the guild leaderboard through a scroll adder and lets the player re-fetch it, with a
 * cooldown on the refresh button. initialize wires the cancel and back buttons to the parent
 * GuildDialogs exit and back triggers, wires the refresh button to refresh, and then hides the
 * dialog. A refresh greys out the button and starts a coroutine that reads the leaderboard behind
 * a connecting splash and then redraws the list. Update counts down the cooldown and restores the
 * button. show always repopulates the list before it becomes visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildRankDialog : UIDialog
{
    #region const&value
    private DatabaseManager dbManager;
    private GuildDialogs guildDialogs;    

    private GuildRankScrollAdder guildRankScrollAdder;

    private UIButton refreshBtn;
    private float timer;
    private bool isRefresh;
    /// <summary>
    /// Cooldown length in seconds. It is measured from the moment refresh is pressed, not from when
    /// the fetch finishes.
    /// </summary>
    private float refreshTime = 5f;

    #endregion  

    #region basic API

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        // Requires a GuildDialogs component on the parent, because its exit and back triggers are
        // used below.
        guildDialogs = transform.parent.GetComponent<GuildDialogs>();

        guildRankScrollAdder = transform.Find("ScrollField").GetComponent<GuildRankScrollAdder>();
        guildRankScrollAdder.initializingAdder();

        transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildRank", "title"));

        //-----------------------------------------------------
        refreshBtn = transform.Find("RefreshButton").GetComponent<UIButton>();
        refreshBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "refresh"));

        //-----------------------------------------------------
        UIEventListener listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        // Both tap and press-end are subscribed to the same handler, for each of the three
        // buttons.
        listener.OnTapDelegateList += guildDialogs.exit.turnOn;
        listener.OnPressEndDelegateList += guildDialogs.exit.turnOn;

        //-----------------------------------------------------
        listener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        listener.OnTapDelegateList += guildDialogs.back.turnOn;
        listener.OnPressEndDelegateList += guildDialogs.back.turnOn;
        listener = refreshBtn.transform.GetComponent<UIEventListener>();

        listener.OnTapDelegateList += refresh;
        listener.OnPressEndDelegateList += refresh;

        hide();
    }

    //deley refreshTime sec
    private void Update()
    {
        // The timer only advances while the cooldown is active. At 60 fps it takes about 300
        // frames to reach 5 seconds.
        if(isRefresh)
        {
            timer += Time.deltaTime;
            if(timer >= refreshTime)
            {
                restRefreshButton();
            }
        }
    }

    #endregion

    #region in-module function service

    public void open(bool animated)
    {
        show();
        if (animated)
        {
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
    }

    public void updateInfo()
    {
        guildRankScrollAdder.updateInfo();
    }

    private void refresh(GameObject go)
    {
        // Presses during the cooldown are ignored, so a second read cannot start while isRefresh
        // is true.
        if(isRefresh) return;

        enabledRefreshButton();
        StartCoroutine(getLeaderBoardBandData());        
    }

    IEnumerator getLeaderBoardBandData()
    {
        SystemDialog.showConnectingSplash();
        // The leaderboard read is awaited before updateInfo, so the list is rebuilt from the
        // fetched data.
        yield return StartCoroutine(dbManager.readBandLeaderBoard());
        updateInfo();        
        SystemDialog.hideConnectingSplash();

    }

    /// <summary>
    /// Dims the button to half-transparent grey, disables it and starts the cooldown that Update
    /// watches.
    /// </summary>
    private void enabledRefreshButton()
    {
        refreshBtn.GetComponent<SpriteRenderer>().color = new Color(0.5f,0.5f,0.5f,0.5f);
        refreshBtn.enabled = false;
        isRefresh = true;
    }

    private void restRefreshButton()
    {
        // The timer goes back to zero so the next cooldown counts from the start.
        timer = 0;
        refreshBtn.GetComponent<SpriteRenderer>().color = new Color(1f,1f,1f,1f);
        refreshBtn.enabled = true;
        isRefresh = false;
    }

    public void close()
    {
        hide();
    }

    #endregion

    #region override method
    public override void show()
    {
        // The list is rebuilt from the current leaderboard data before the base class shows the
        // dialog.
        updateInfo();
        base.show();
    }

    #endregion



}

/*
 * Runs the guild-finding dialog for a player who has no guild, with two pages: a searchable list
 * of recommended guilds and a guild ranking. open() clears earlier search and recommendation data
 * in DatabaseManager, reads the player's guild summary, and shows the dialog. If the player
 * already has a guild, it sends them into the Guild scene instead. Both scroll lists draw their
 * rows from lists held in DatabaseManager, so every read is followed by updateInfo(). Refresh
 * requests start a cooldown shared by both refresh buttons, which Update() counts down while the
 * dialog is visible.
 */
using System.Collections;
using UnityEngine;

public class GuildJoinDialog : UIDialog {
    private DatabaseManager dbManager;
    private MenuDialogs menuDialogs;
    private CameraControl cameraCtrl;

    private GuildJoinScrollAdder guildJoinScrollAdder;
    private GuildRankScrollAdder guildRankScrollAdder;

    private TextMeshEx searchLabel;
    private UIButton applyRefreshBtn;
    private UIButton rankRefreshBtn;
    private UIButton rankBtn;
    private UIButton applyBandBtn;
    public UIButton visitBandBtnInApply;
    public UIButton createBtn;
    private UIButton visitBandBtnInRank;

    public TextMeshEx bandName;
    public UILabel bandRanking;
    public UILabel bandPopulation;
    public TextMeshEx bandOuterBulletin;
    public TextMeshEx bandTotalSkillLevel;

    public UIIcon applyBandPage;
    public UIIcon rankPage;

    private GuildJoinDisplay currentSelectedDisplay;
    private string searchText;

    public GuildSummaryInfoObject target;
    
    /// <summary>
    /// Seconds elapsed in the current refresh cooldown; only advanced by Update() while the dialog
    /// is not hidden.
    /// </summary>
    private float timer;
    /// <summary>
    /// True from the end of any server read until the cooldown ends; blocks both refresh handlers
    /// and stops page switches from re-enabling the buttons.
    /// </summary>
    private bool isRefresh;
    /// <summary>
    /// Cooldown length in seconds after a read before either refresh button works again.
    /// </summary>
    private float refreshTime = 5f;

    public override void initialize() {
        dbManager = DatabaseManager.getRuntime();
        menuDialogs = transform.parent.GetComponent<MenuDialogs>();
        cameraCtrl = CameraControl.getRuntime();
        
        guildJoinScrollAdder = transform.Find("ApplyBandPage/ScrollField").GetComponent<GuildJoinScrollAdder>();
        guildJoinScrollAdder.initializingAdder();

        guildRankScrollAdder = transform.Find("RankBandPage/ScrollField").GetComponent<GuildRankScrollAdder>();
        guildRankScrollAdder.initializingAdder();
        
        transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildRecommand", "title"));

        createBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildRecommand", "createGuild"));

        transform.Find("ApplyBandPage/RefreshButton/Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "refresh"));
        searchLabel = transform.Find("ApplyBandPage/GuildSearch_BG/Text").GetComponent<TextMeshEx>();
        searchLabel.setText(dbManager.localeString("dialogs", "guildRecommand", "inputGuildTag"));
        applyRefreshBtn = transform.Find("ApplyBandPage/RefreshButton").GetComponent<UIButton>();
        rankBtn = transform.Find("ApplyBandPage/RankButton").GetComponent<UIButton>();
        rankBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "ranking", "title"));
        visitBandBtnInApply.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildRecommand", "displayGuild"));
        bandTotalSkillLevel.setText(dbManager.localeString("dialogs", "createGuild", "totalBandSkillLv"));

        applyBandBtn = transform.Find("RankBandPage/ApplyBtn").GetComponent<UIButton>();
        applyBandBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildRecommand", "title"));
        rankRefreshBtn = transform.Find("RankBandPage/RefreshButton").GetComponent<UIButton>();
        rankRefreshBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "refresh"));
        visitBandBtnInRank = transform.Find("RankBandPage/visitBandBtn").GetComponent<UIButton>();
        visitBandBtnInRank.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildRecommand", "displayGuild"));

        // Each button listens for both tap and press-end, so a handler runs on either gesture.
        UIEventListener uiEventListener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += menuDialogs.exit.turnOn;
        uiEventListener.OnPressEndDelegateList += menuDialogs.exit.turnOn;

        uiEventListener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += menuDialogs.back.turnOn;
        uiEventListener.OnPressEndDelegateList += menuDialogs.back.turnOn;

        uiEventListener = transform.Find("ApplyBandPage/GuildSearch_BG").GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += onInput;
        uiEventListener.OnPressEndDelegateList += onInput;

        uiEventListener = createBtn.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += create;
        uiEventListener.OnPressEndDelegateList += create;

        uiEventListener = applyRefreshBtn.transform.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += refresh;
        uiEventListener.OnPressEndDelegateList += refresh;

        uiEventListener = applyBandBtn.transform.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += showApplyBandPage;
        uiEventListener.OnPressEndDelegateList += showApplyBandPage;

        uiEventListener = rankBtn.transform.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += showRankPage;
        uiEventListener.OnPressEndDelegateList += showRankPage;

        uiEventListener = rankRefreshBtn.transform.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += refreshLeaderBoard;
        uiEventListener.OnPressEndDelegateList += refreshLeaderBoard;
        

        uiEventListener = visitBandBtnInApply.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += visitBand;
        uiEventListener.OnPressEndDelegateList += visitBand;
        
        uiEventListener = visitBandBtnInRank.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += visitBand;
        uiEventListener.OnPressEndDelegateList += visitBand;

        // The dialog starts hidden; open() is the only path here that shows it, and only after
        // data has loaded.
        hide();
    }

    public void open(bool animated) {
        StartCoroutine(openAnim(animated));
    }

    /// <summary>
    /// Resets the search state before loading, so leftover search results never mix with the fresh
    /// recommendation list. show() waits until getRecommandBandData has finished.
    /// </summary>
    private IEnumerator openAnim(bool animated) {
        searchText = string.Empty;
        setSearchLabel(searchText);
        dbManager.searchGuildList.Clear();
        dbManager.recommanGuildList.Clear();

        yield return StartCoroutine(getRecommandBandData());

        show();
        
        if(animated){
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
    }

    public void updateInfo() {
        guildJoinScrollAdder.updateInfo();
        guildRankScrollAdder.updateInfo();
    }

    public override void show() {
        showApplyBandPage(gameObject);
        base.show();
    }

    public void close() {
        hide();
    }

    public override void hide() {
        applyBandPage.hide();
        rankPage.hide();
        base.hide();
    }

    /// <summary>
    /// Shows the typed tag only when it is non-empty and contains only ASCII letters and digits.
    /// For example, "AB12" is shown as typed, while "" or "A-B" show the grey localized placeholder
    /// instead.
    /// </summary>
    private void setSearchLabel(string sText) {
        bool flag = !string.IsNullOrEmpty(sText);
        if(flag){
            flag = !System.Text.RegularExpressions.Regex.IsMatch(sText, "[^a-zA-Z0-9]");
        }
        searchLabel.setText(flag ? sText : "<color=#808080ff>" + dbManager.localeString("dialogs", "guildRecommand", "inputGuildTag") + "<color>");
    }

    /// <summary>
    /// Runs the search, which fills dbManager.searchGuildList, then scrolls back to the top and
    /// selects the first row so the detail panel matches the new list.
    /// </summary>
    private IEnumerator getSearchBandData() {
        yield return StartCoroutine(DBCsearchBandExt.searchBand(dbManager, searchText));
        guildJoinScrollAdder.resetScroll();
        updateInfo();
        onSelectDisplay(guildJoinScrollAdder.getFirstElement()); 
    }

    private void onInput(GameObject go) {
        StartCoroutine(inputAnim());
    }

    /// <summary>
    /// The result callback overwrites searchText. A new search starts only when the entry is
    /// non-empty and differs from the label's current text, which avoids re-querying the same tag.
    /// The search coroutine is started without waiting, so the label updates at once.
    /// </summary>
    private IEnumerator inputAnim() {
        yield return StartCoroutine(SystemDialog.inputDialog(dbManager.localeString("dialogs", "guildRecommand", "inputGuildTag"), string.Empty,
                             TouchScreenKeyboardType.Default, 4, r => searchText = r));
        if(searchLabel.text != searchText && !string.IsNullOrEmpty(searchText)) {
            StartCoroutine(getSearchBandData());
            setSearchLabel(searchText);
        }
    }

    /// <summary>
    /// Records the guild the player wants to join and opens the join dialog, which reads target
    /// from here.
    /// </summary>
    public void onAction(GuildSummaryInfoObject target) {
        this.target = target;
        menuDialogs.joinGuild.turnOn();
    }

    /// <summary>
    /// A null argument falls back to the list's first row. The old highlight is always cleared
    /// first. If the list is empty, the method returns with currentSelectedDisplay still pointing
    /// at the previous row.
    /// </summary>
    public void onSelectDisplay(GuildJoinDisplay display) {
        if(display == null) {
            display = guildJoinScrollAdder.getFirstElement();
        }

        if(currentSelectedDisplay != null) {
            currentSelectedDisplay.hideSelectedFrame();
        }

        if(display == null) {
            return;
        }

        currentSelectedDisplay = display;
        updateSelectedGuildInfo();
        currentSelectedDisplay.showSelectedFrame();
    }

    /// <summary>
    /// Requires currentSelectedDisplay to be set. Capacity comes from the population skill table:
    /// the guild's population-skill level indexes its row. For example, level 2 with effect 30 and
    /// 12 members shows "12/30".
    /// </summary>
    public void updateSelectedGuildInfo() {
        bandName.setText(currentSelectedDisplay.target.name);
        bandOuterBulletin.setText(currentSelectedDisplay.target.outerBulletin);
        bandRanking.text = currentSelectedDisplay.target.totalSkillLv.ToString();
        bandPopulation.text = currentSelectedDisplay.target.population.ToString() 
                            + "/" + dbManager.guildSettings.skillInfo[(int)GuildSkillList.Population][currentSelectedDisplay.target.skillInfo[(int)GuildSkillList.Population]].effect.ToString();
    }

    private void create(GameObject go) {
        menuDialogs.createGuild.turnOn();
    }

    /// <summary>
    /// Ignored during the cooldown, so repeated taps cannot start overlapping reads.
    /// </summary>
    private void refresh(GameObject go) {
        if(isRefresh) {
            return;
        }
        
        StartCoroutine(getRecommandBandData());
    }

    private void refreshLeaderBoard(GameObject go) {
        if(isRefresh) {
            return;
        }

        StartCoroutine(getLeaderBoardData());
    }

    /// <summary>
    /// The rank refresh button is re-enabled only outside the cooldown; otherwise restRefreshButton
    /// enables it once the cooldown ends.
    /// </summary>
    private void showRankPage(GameObject go) {
        transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildRank", "title"));
        applyBandPage.hide();
        rankPage.show();
        if(!isRefresh){
            rankRefreshBtn.enabled=true;
        }
    }

    /// <summary>
    /// Called by show(), so the apply page is always the first page seen. It re-runs selection so
    /// the detail panel is filled, falling back to the first row.
    /// </summary>
    private void showApplyBandPage(GameObject go) {
        transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "guildRecommand", "title"));
        rankPage.hide();
        applyBandPage.show();
        onSelectDisplay(currentSelectedDisplay);
        if(!isRefresh){
            applyRefreshBtn.enabled=true;
        }
    }

    private void visitBand(GameObject go) {
        StartCoroutine("openDefaultGuildScene");
    }

    private IEnumerator openDefaultGuildScene(){
        dbManager.guildStaticAltarDevoteInfo.startTime = DatabaseManager.now;
        dbManager.guildStaticAltarDevoteInfo.endTime = DatabaseManager.now + DatabaseManager.millisecondsPerDay;

        GuildMemberInfoObject[] members = new GuildMemberInfoObject[1];
        string name = dbManager.localeString("NPC", "name", "color", "ChiefOfHoneyVille");
        int start = name.IndexOf(">");
        int end = name.LastIndexOf("<");
        // Keeps the characters after the first '>' and stops two characters before the last '<'.
        name = name.Substring(start + 1, end - start - 2);
        members[0] = new GuildMemberInfoObject(dbManager.userInfo.memberId, 0, 1, 1, 1, name,
                                              string.Empty, false, string.Empty, string.Empty, DatabaseManager.now,
                                              0, string.Empty, string.Empty, string.Empty, 0, 0, 2, 0, 0, 0, 0);
        
        // One entry per skill index from 0 to NumberOfSkills-1, so later lookups by GuildSkillList
        // value stay in range.
        GuildDetailSkillInfoObject[] skillsInfo = new GuildDetailSkillInfoObject[(int)GuildSkillList.NumberOfSkills];
        for(int i = 0; i < skillsInfo.Length; ++i){
            skillsInfo[i] = new GuildDetailSkillInfoObject(i, 0, false);
        }
        
        dbManager.guildDetail = new GuildDetailInfoObject(dbManager.localeString("dialogs", "guildHall", "defaultBulletin"), string.Empty, members, skillsInfo);

        if(dbManager.gameSettings.bgm){
            cameraCtrl.GetComponent<BGMspeaker>().stop();
        }
        yield return StartCoroutine(cameraCtrl.fadeOut());
        
        LoadingScreen.loadNextScene("Guild", string.Empty, null);
    }

    /// <summary>
    /// A null summary or negative id means the player has no guild. In that case it loads
    /// recommendations and the leaderboard, drops any search results, and rebuilds both lists.
    /// Otherwise it shows a message with the guild's name, exits the menus, and moves to the Guild
    /// scene. Both branches end by starting the refresh cooldown, including the first load from
    /// open().
    /// </summary>
    private IEnumerator getRecommandBandData() {
        SystemDialog.showConnectingSplash(0.1f);
        yield return StartCoroutine(DBCreadBandSummaryExt.readGuildSummary(dbManager));
        
        if(dbManager.guildSummary == null
        || dbManager.guildSummary.id < 0) {
            yield return StartCoroutine(DBCreadBandRecommendExt.readBandRecommend(dbManager));
            yield return StartCoroutine(DBCreadBandLeaderBoardExt.readBandLeaderBoard(dbManager));
            dbManager.searchGuildList.Clear();
            searchLabel.setText(string.Empty);
            guildJoinScrollAdder.resetScroll();
            updateInfo();
            onSelectDisplay(guildJoinScrollAdder.getFirstElement());
        }else{
            yield return StartCoroutine(SystemDialog.confirmDialog(string.Format(dbManager.localeString("dialogs", "guildRecommand", "hadGuild"), dbManager.guildSummary.name), string.Empty));
            menuDialogs.exit.turnOn();
            yield return StartCoroutine(openGuildSceneAnim());
        }

        SystemDialog.hideConnectingSplash();
        disableRefreshButton();
    }

    private IEnumerator getLeaderBoardData() {
        SystemDialog.showConnectingSplash(0.1f);
        yield return StartCoroutine(DBCreadBandLeaderBoardExt.readBandLeaderBoard(dbManager));
        updateInfo();

        SystemDialog.hideConnectingSplash();
        disableRefreshButton();
    }

    /// <summary>
    /// The cooldown only progresses while the dialog is visible, so hiding it pauses the countdown.
    /// </summary>
    void Update() {
        if(isHiding()){
            return;
        }
        if(isRefresh){
            timer += Time.deltaTime;
            if(timer >= refreshTime) {
                restRefreshButton();
            }
        }
    }

    /// <summary>
    /// Greys out and disables both refresh buttons together and starts the cooldown.
    /// </summary>
    private void disableRefreshButton() {
        applyRefreshBtn.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
        applyRefreshBtn.enabled = false;
        rankRefreshBtn.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
        rankRefreshBtn.enabled = false;
        isRefresh = true;
    }

    /// <summary>
    /// Restores both buttons' colour but enables only those not hidden; a hidden page's button is
    /// enabled later by its show method.
    /// </summary>
    private void restRefreshButton() {
        timer = 0f;
        applyRefreshBtn.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        if(!applyRefreshBtn.isHiding()){
            applyRefreshBtn.enabled = true;
        }

        rankRefreshBtn.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        if(!rankRefreshBtn.isHiding()){
            rankRefreshBtn.enabled = true;
        }
        isRefresh = false;
    }

    /// <summary>
    /// Loads the guild detail and candidate list before leaving. lastReadGuildTime is stamped so
    /// the Guild scene knows when the data was read.
    /// </summary>
    private IEnumerator openGuildSceneAnim() {
        SystemDialog.showConnectingSplash(0.1f);
        yield return StartCoroutine(DBCreadBandDetailExt.readGuildDetail(dbManager));
        yield return StartCoroutine(DBCreadApplicantsExt.readGuildCandidates(dbManager));
        GuildSceneManager.lastReadGuildTime = DatabaseManager.now;
        SystemDialog.hideConnectingSplash();

        if(dbManager.gameSettings.bgm){
            cameraCtrl.GetComponent<BGMspeaker>().stop();
        }
        yield return StartCoroutine(cameraCtrl.fadeOut());
        
        LoadingScreen.loadNextScene("Guild", string.Empty, null);
    }
}

/*
 * Provides the rows of the guild-finding list and the scroll content that lays them out. The
 * scroll adder merges DatabaseManager's search results and recommendations into one list, with
 * search results first. It reuses a growing pool of GuildJoinDisplay rows, hides the extras, and
 * stacks the rest under optional section labels. Each row reports taps back to GuildJoinDialog,
 * which owns the selection highlight and the join action.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildJoinDisplay : UIIcon {
    private DatabaseManager dbManager;
    private GuildJoinDialog guildJoinDialog;

    private TextMeshEx guildName;
    private TextMeshEx guildShortName;
    private UILabel guildLevel;
    private TextMeshEx applyButtonLabel;
    private UIButton applyButton;
    public UIIcon selectedFrame;

    public GuildSummaryInfoObject target { 
        get; private set; 
    }

    public void initialize(GuildJoinDialog guildJoinDialog) {
        this.dbManager = DatabaseManager.getRuntime();
        this.guildJoinDialog = guildJoinDialog;
        guildName = transform.Find("GuildName").GetComponent<TextMeshEx>();
        guildShortName = transform.Find("GuildShortName").GetComponent<TextMeshEx>();
        guildLevel = transform.Find("GuildLevel").GetComponent<UILabel>();
        applyButton = transform.Find("GuildApply").GetComponent<UIButton>();
        applyButtonLabel = applyButton.transform.Find("Label").GetComponent<TextMeshEx>();

        UIEventListener uiEventListener = applyButton.transform.GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += applyGuild;
        uiEventListener.OnPressEndDelegateList += applyGuild;

        uiEventListener = GetComponent<UIEventListener>();
        uiEventListener.OnTapDelegateList += onSelect;
        uiEventListener.OnPressEndDelegateList += onSelect;

        hide();
    }

    /// <summary>
    /// The apply button has three states checked in order: already applied (disabled), below
    /// capacity (enabled), or full (disabled). Capacity is the effect value of the population skill
    /// at the guild's level.
    /// </summary>
    private void updateInfo() {
        guildName.setText(target.name);
        guildShortName.setText(target.initials);
        guildLevel.text = target.level.ToString();

        if(target.isApplied){
            applyButton.enabled = false;
            applyButtonLabel.setText(dbManager.localeString("dialogs", "guildRecommand", "isApplied"));
            applyButtonLabel.color = new Color(0.5f, 0.5f, 0.5f);
        }else if(target.population < dbManager.guildSettings.skillInfo[(int)GuildSkillList.Population][target.skillInfo[(int)GuildSkillList.Population]].effect){
            applyButton.enabled = true;
            applyButtonLabel.setText(dbManager.localeString("dialogs", "guildRecommand", "apply"));
            applyButtonLabel.color = new Color(1f, 1f, 1f);
        }else{
            applyButton.enabled = false;
            applyButtonLabel.setText(dbManager.localeString("dialogs", "guildRecommand", "populationFull"));
            applyButtonLabel.color = new Color(0.5f, 0.5f, 0.5f);
        }
    }

    public void setGuildRecommandDisplay(GuildSummaryInfoObject target) {
        this.target = target;
        updateInfo();
    }

    /// <summary>
    /// Stores the guild as the dialog's join target, then selects this row so the detail panel
    /// shows the same guild.
    /// </summary>
    private void applyGuild(GameObject go) {
        guildJoinDialog.onAction(target);
        onSelect(go);
    }

    private void onSelect(GameObject go) {
        guildJoinDialog.onSelectDisplay(this);
    }

    public void showSelectedFrame() {
        selectedFrame.show();
    }

    public void hideSelectedFrame() {
        selectedFrame.hide();
    }

    /// <summary>
    /// Hides the selection frame along with the row, so a reused row never reappears still
    /// highlighted.
    /// </summary>
    public override void hide() {
        selectedFrame.hide();
        base.hide();
    }

    /// <summary>
    /// Passes the clipping area to the frame as well, so the highlight is clipped at the scroll
    /// edges like the row.
    /// </summary>
    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea) {
        selectedFrame.setCutoff(_cutoff, _cutoffArea);
        base.setCutoff(_cutoff, _cutoffArea);
    }
}

public class GuildJoinScrollAdder : UIScrollFieldAdder {
    private DatabaseManager dbManager;
    private GuildJoinDialog guildRecommandDialog;

    private Transform searchLabel;
    private Transform recommandLabel;
    private TextMeshEx hint;

    private List<GuildSummaryInfoObject> data = new List<GuildSummaryInfoObject>();
    private List<Transform> items = new List<Transform>();

    public Transform guildJoinDisplayPrefab;

    /// <summary>
    /// Number of leading entries in data that are search results; it is both the boundary for the
    /// recommendation label and its layout offset.
    /// </summary>
    private int searchCnt;
    
    public override void initializingAdder() {
        this.dbManager = DatabaseManager.getRuntime();
        this.guildRecommandDialog = transform.parent.parent.GetComponent<GuildJoinDialog>();
        searchLabel = transform.Find("Content/SearchResult");
        searchLabel.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "recommand", "searchResult"));
        recommandLabel = transform.Find("Content/RecommandResult");
        recommandLabel.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "recommand", "recommandList"));
        hint = transform.Find("Content/Hint").GetComponent<TextMeshEx>();
        base.initializingAdder();
    }

    /// <summary>
    /// When there are search results, both section labels are placed above their groups. For
    /// example, with searchCnt 2 the recommendation label sits at y = 2 × -0.9 - 0.6 = -2.4. With
    /// no results, both labels are moved to world z 50, out of view. Rows are created only when the
    /// pool is too small and are never destroyed. Content height runs to the last used row plus
    /// 0.5, but is never less than the viewport.
    /// </summary>
    public override void updateInfo() {
        getList();

        if(searchCnt > 0) {
            searchLabel.localPosition = new Vector3(0.15f, -0.2f, -0.1f);
            recommandLabel.localPosition = new Vector3(0.15f, searchCnt * -0.9f - 0.6f, -0.1f);
        }else{
            searchLabel.position = new Vector3(0f, 0f, 50f);
            recommandLabel.position = new Vector3(0f, 0f, 50f);
        }

        if(items.Count < data.Count) {
            for(int i = items.Count; i < data.Count; i++) {
                createNewElement(i);
            }
        }

        for(int i = 0; i < items.Count; i++) {
            if(i < data.Count) {
                items[i].GetComponent<GuildJoinDisplay>().setGuildRecommandDisplay(data[i]);
                updateElementPosition(i);
                showAnItem(items[i]);
            } else {
                hideAnItem(items[i]);
            }
        }

        content.width = scrollField.width;

        if(data != null && data.Count > 0) {
            content.height = Mathf.Abs(items[data.Count - 1].localPosition.y) + 0.5f;
            if(content.height < scrollField.height) {
                content.height = scrollField.height;
            }
        } else {
            content.height = scrollField.height;
        }
    }

    /// <summary>
    /// Search results are added before recommendations, so index searchCnt is the first recommended
    /// guild. The hint appears only when both lists are empty.
    /// </summary>
    private void getList() {
        searchCnt = dbManager.searchGuildList.Count;
        data.Clear();
        data.AddRange(dbManager.searchGuildList);
        data.AddRange(dbManager.recommanGuildList);
        
        if(data.Count > 0){
            hint.setText(string.Empty);
        }else{
            hint.setText(dbManager.localeString("dialogs", "guildRecommand", "noRecommandGuild"));
        }
    }

    public GuildJoinDisplay getFirstElement() {
        if(items.Count > 0) {
            return items[0].GetComponent<GuildJoinDisplay>();
        }
        return null;
    }

    /// <summary>
    /// Rows stack downward from their previous row. Row 0 starts below the padding and drops 0.25
    /// more when the search label is present. The first recommended row (i == searchCnt, with
    /// searchCnt &gt; 0) restarts 0.15 below the recommendation label. When searchCnt is 0 the
    /// row-0 branch is taken first, so that label offset is skipped.
    /// </summary>
    private void updateElementPosition(int i) {
        Transform item = items[i];
        float height = item.GetComponent<UIComponent>().height;
        float width = item.GetComponent<UIComponent>().width;
        Vector3 pos = new Vector3(width / 2, 0, -0.1f);

        if(i == 0) {
            pos.y -= padding.y + margin.y + height / 2;
            if(searchCnt > 0){
                pos.y -= 0.25f;
            }
        } else if(i - searchCnt == 0) {
            pos.y = recommandLabel.localPosition.y - 0.15f;
            pos.y -= height / 2 + margin.w + margin.y;
        } else {
            pos.y = items[i - 1].localPosition.y;
            pos.y -= height + margin.w + margin.y;
        }

        item.localPosition = pos;
    }

    /// <summary>
    /// New rows are parked at z 50 until updateElementPosition places them.
    /// </summary>
    protected override void createNewElement(int i) {
        Transform item = Object.Instantiate(guildJoinDisplayPrefab);
        item.GetComponent<GuildJoinDisplay>().initialize(guildRecommandDialog);
        items.Add(item);
        content.addChild(item.GetComponent<UIIcon>());
        item.localPosition = new Vector3(0f, 0f, 50f);
    }

    /// <summary>
    /// Moves the content back to its origin, which scrolls the list to the top.
    /// </summary>
    public void resetScroll(){
        content.transform.localPosition = Vector3.zero;
    }
}

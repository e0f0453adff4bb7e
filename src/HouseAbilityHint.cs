/*
 * Builds rows of touchable ability icons for a tower and shows a text hint for whichever icon is
 * touched. initialize reads the tower's equipped dinos and its defending people. It pairs each
 * person's profession ability with a dino whose defense buff matches, and puts unmatched dinos and
 * any dino-set ability in a second row. Each icon comes from createIcon, which registers touch and
 * tap handlers, and its hint text is stored in abilityInfoIndex, keyed by the icon object.
 * showSlotAbilityInfo looks that text up, and Update hides the hint on any left mouse release.
 */
using UnityEngine;
using System.Collections.Generic;

public class HouseAbilityHint : MonoBehaviour {
    DatabaseManager dbManager;
    public GameObject messageInfoObj;
    public TextMeshEx messageText;
    public Transform centerPoint;
    public Sprite towerSkillEmpty, soulSkillEmpty;

    /// <summary>
    /// -1 means no equipped dino has been counted yet. Otherwise it holds the summed soul levels,
    /// which become an average only when a dino set applies to this tower.
    /// </summary>
    private int suitsAverageLevel;
    /// <summary>
    /// Counter used only to name icons. It is never reset, so names keep counting if initialize
    /// runs again.
    /// </summary>
    private int abilityIconID = 0;
    /// <summary>
    /// Hint text for each icon object. Placeholder icons are never added, so touching them shows
    /// nothing.
    /// </summary>
    private Dictionary<GameObject, string> abilityInfoIndex = new Dictionary<GameObject,string>();

    public void initialize(Tower tower, TribalManager tribalManager = null) {
        dbManager = DatabaseManager.getRuntime();
        transform.parent = tower.transform;
        transform.localPosition = Vector3.zero;
        suitsAverageLevel = -1;

        // Pairs each equipped dino with the text inside the parentheses of its defense ability's
        // buffId. The profession abilities below are matched against this text.
        List<Pair<string, DinoDynamicInfoObject>> dinoElements = new List<Pair<string, DinoDynamicInfoObject>>();
        for (int i = 0; i < tower.equipDinoIds.Count; i++) {
            if (tower.equipDinoIds[i] < 0) continue;

            var equipDino = tower.tribalManager.tribe.dinos.Find(x => x.id == tower.equipDinoIds[i]);
            var defendAbility = dbManager.abilitySettings[dbManager.dinoSettings[equipDino.staticDataID].defenseAbilityId];

            string buffElement = defendAbility.buffId;
            // Cuts everything up to and including the first "(", then everything from the first
            // ")" on, so a buffId shaped like "name(inner)" becomes "inner".
            buffElement = buffElement.Remove(0, buffElement.IndexOf("(") + 1);
            buffElement = buffElement.Remove(buffElement.IndexOf(")"));

            dinoElements.Add(new Pair<string, DinoDynamicInfoObject>(buffElement, equipDino));
        }

        List<int> equipDinoIds = new List<int>();
        List<DinoDynamicInfoObject> equipDinosList = new List<DinoDynamicInfoObject>();
        for (int i = 0; i < tower.equipDinoIds.Count; i++) {
            if (tower.equipDinoIds[i] > 0) {
                var equipDino = tribalManager.tribe.dinos.Find(x => x.id == tower.equipDinoIds[i]);
                equipDinoIds.Add(equipDino.staticDataID);
                equipDinosList.Add(equipDino);

                // Example: soul levels 4, 5 and 6 give 4, then 9, then 15. A matching set then
                // divides this by 3, giving 5.
                if (suitsAverageLevel == -1)
                    suitsAverageLevel = equipDino.soulLevel;
                else suitsAverageLevel += equipDino.soulLevel;
            }
        }

        // The set is looked up from the dinos' static ids, and its ability is shown only when the
        // set targets this tower's type.
        var dinoSetInfo = DatabaseManager.getDinoSetInfoObject(equipDinoIds);
        bool isDinoSetAbility = false;
        if (dinoSetInfo != null && dinoSetInfo.targetType == tower.type) {
            isDinoSetAbility = true;
            suitsAverageLevel = suitsAverageLevel / 3;
        }

        var professionIconsList = new List<Transform>(); // 大英雄天赋
        var dinoIconsList = new List<Transform>(); // 夥伴防御強化

        // 塔位小英雄天賦
        for (int i = 0; i < tower.defendedAreaPeopleSequence.Count; i++) {
            // Non-positive entries are empty person slots and get a placeholder icon.
            if (tower.defendedAreaPeopleSequence[i] > 0) {
                string displayInfo = string.Empty;
                Transform iconTransform = null;

                int professionAbiltyId = PVPHouse.getDefecneProfessionAbilityIDWithPeople(tower.defendedAreaPeopleSequence[i], tribalManager.peopleManager, dbManager);
                // A non-positive id means the person has no defense profession ability, so a
                // placeholder icon is shown instead.
                if (professionAbiltyId > 0) {
                    var originalAbility = dbManager.abilitySettings[professionAbiltyId];
                    People matchPeople = tribalManager.peopleManager.people
                        .ContainsKey(tower.defendedAreaPeopleSequence[i]) ? tribalManager.peopleManager.people[tower.defendedAreaPeopleSequence[i]] : null;

                    if (matchPeople != null) {
                        displayInfo += dbManager.localeString("profession", matchPeople.profession.ToString(), "desc");
                    }

                    // A dino whose buff element equals this ability's buffId takes the profession
                    // icon's place with its own defense icon. It is also removed from the leftover
                    // list so it is not shown twice.
                    var dinoElement = dinoElements.Find(x => string.Equals(x.first, originalAbility.buffId));

                    if (dinoElement == null) {
                        iconTransform = createIcon(originalAbility.icon, professionIconsList, 0.7f);
                    } else {
                        DinoDynamicInfoObject equipDino = dinoElement.second;
                        equipDinosList.Remove(equipDino);
                        var defendAbility = dbManager.abilitySettings[dbManager.dinoSettings[equipDino.staticDataID].defenseAbilityId];
                        iconTransform = createIcon(defendAbility.icon, professionIconsList, 0.7f);

                        // 如果天赋存在则合并显示
                        if (!string.IsNullOrEmpty(displayInfo))
                            displayInfo += "<p><p>";
                        // Profession text and dino text are joined by a "<p><p>" separator. When
                        // no matching person was found, the dino text stands alone.
                        displayInfo += dbManager.localeString("dinos", equipDino.staticDataID, "name") + "：" +
                            dbManager.getAbilityDescWithValue(defendAbility.id, equipDino.soulLevel) ;
                    }

                    // Keys are freshly created icons, so Add never meets a duplicate key.
                    abilityInfoIndex.Add(iconTransform.gameObject, displayInfo);
                } else {
                    createIcon(towerSkillEmpty, professionIconsList, 0.7f);
                }
            } else {
                createIcon(towerSkillEmpty, professionIconsList, 0.7f);
            }
        }

        // 将塔位小英雄天赋中已经出现的天赋夥伴与剩余防守天赋进行筛选
        for (int i = 1; i < 15; i++) {
            // Also drops every leftover dino whose element matches any of ability ids 1 through
            // 14, even one that no person on this tower holds.
            var originalAbility = dbManager.abilitySettings[i];
            var dinoElement = dinoElements.Find(x => string.Equals(x.first, originalAbility.buffId));
            if (dinoElement != null) {
                DinoDynamicInfoObject equipDino = dinoElement.second;
                equipDinosList.Remove(equipDino);
            }
        }

        // 显示防御区剩余的恐龙天赋
        for (int i = 0; i < equipDinosList.Count; i++) {
            // Each dino still left gets its own icon in the second row, and its hint is its
            // defense description at its soul level.
            string displayInfo = string.Empty;
            int dinoAbilityId = dbManager.dinoSettings[equipDinosList[i].staticDataID].defenseAbilityId;
            Transform iconTransform = createIcon(dbManager.abilitySettings[dinoAbilityId].icon, dinoIconsList, 0.7f);

            var defendAbility = dbManager.abilitySettings[dbManager.dinoSettings[equipDinosList[i].staticDataID].defenseAbilityId];
            displayInfo += dbManager.getAbilityDescWithValue(defendAbility.id, equipDinosList[i].soulLevel);
            abilityInfoIndex.Add(iconTransform.gameObject, displayInfo);
        }

        if (isDinoSetAbility) {
            // soul ability display
            var soulAbilityIcon = createIcon(dbManager.abilitySettings[dinoSetInfo.abilityID].icon, dinoIconsList, 0.8f);

            var soulAbility = dbManager.abilitySettings[dinoSetInfo.abilityID];
            // The header is orange and names the set ability with the averaged level. It is
            // followed by the description scaled by that level.
            string soulAbilityInfo = "<color=#EB8E02FF>" +
                dbManager.localeString("abilities", soulAbility.id, "name") +
                " " + "Lv" + suitsAverageLevel.ToString() + "：</color>"
                + dbManager.localeStringWithValue(suitsAverageLevel, "abilities", soulAbility.id, "desc");
            abilityInfoIndex.Add(soulAbilityIcon.gameObject, soulAbilityInfo);
        }

        // The hint starts hidden until an icon is touched.
        hideAbilityInfo();

        // The profession row is centred on centerPoint and the dino row sits 0.5 below it, both
        // offset -0.1 in z.
        rearrangementIcon(professionIconsList, centerPoint.localPosition + new Vector3(0, 0, -0.1f));
        rearrangementIcon(dinoIconsList, centerPoint.localPosition + new Vector3(0, -0.5f, -0.1f));
    }

    void Update() {
        // Any left-button release anywhere closes the hint.
        if (Input.GetMouseButtonUp(0))
            hideAbilityInfo();
    }

    public void showSlotAbilityInfo(GameObject go) {
        // The hint is placed 0.5 above the icon and 0.01 lower in z.
        if (abilityInfoIndex.ContainsKey(go))
            showAbilityInfo(abilityInfoIndex[go], go.transform.position + new Vector3(0, 0.5f, -0.01f));
    }

    /// <summary>
    /// 顯示塔位能力提示訊息
    /// </summary>
    public void showAbilityInfo(string message, Vector3 launchPosition) {
        messageInfoObj.SetActive(true);
        messageText.setText(message);
        messageInfoObj.transform.position = launchPosition;
    }

    /// <summary>
    /// 關閉塔位能力提示訊息
    /// </summary>
    public void hideAbilityInfo() {
        messageInfoObj.SetActive(false);   
    }

    private Transform createIcon(Sprite iconSprite, List<Transform> icons, float localSize = 0.7f) {
        GameObject iconObj = new GameObject();
        iconObj.AddComponent<SpriteRenderer>().sprite = iconSprite;
        iconObj.transform.parent = this.transform;
        iconObj.transform.localScale = new Vector3(localSize, localSize);
        // This position is temporary, because rearrangementIcon later overwrites localPosition.
        iconObj.transform.localPosition = new Vector3(0, 0, -4f);
        iconObj.name = "icon" + abilityIconID.ToString("00");
        var collider = iconObj.AddComponent<BoxCollider2D>();
        // The collider is a 0.64 square in local units, so it scales with the icon.
        collider.size = new Vector2(0.64f, 0.64f);

        var eventListener = iconObj.AddComponent<UIEventListener>();
        // Touch start and tap both show this icon's hint.
        eventListener.OnTouchStartDelegateList += new VoidDelegate(showSlotAbilityInfo);
        eventListener.OnTapDelegateList += new VoidDelegate(showSlotAbilityInfo);
        
        abilityIconID++;
        icons.Add(iconObj.transform);
        return iconObj.transform;
    }

    /// <summary>
    /// Lays icons side by side with a 0.05 gap, centred on centerPoint. Example: three icons 0.5
    /// wide give a total of 1.6 and a left edge of -0.8, so the centres land at -0.55, 0 and 0.55
    /// from centerPoint.x.
    /// </summary>
    private void rearrangementIcon(List<Transform> icons, Vector3 centerPoint) {
        float totalWidth = 0;
        float baseLeftEdge = 0;

        for (int i = 0; i < icons.Count; i++) {
            var iconTransform = icons[i];
            var iconBounds = iconTransform.GetComponent<SpriteRenderer>().bounds;
            // Sprite bounds are in world space. Dividing by this object's x scale converts the
            // widths to its local units.
            totalWidth += (iconBounds.max.x - iconBounds.min.x) / transform.localScale.x;
        }

        totalWidth += 0.05f * (icons.Count - 1);
        baseLeftEdge = -(totalWidth / 2);

        for (int i = 0; i < icons.Count; i++) {
            var iconTransform = icons[i];
            var iconBounds = iconTransform.GetComponent<SpriteRenderer>().bounds;

            var xPosition = centerPoint.x + baseLeftEdge + ((iconBounds.max.x - iconBounds.min.x) / transform.localScale.x) / 2;
            iconTransform.localPosition = new Vector3(xPosition, centerPoint.y, centerPoint.z);

            baseLeftEdge += (iconBounds.max.x - iconBounds.min.x) / transform.localScale.x + 0.05f;
        }
    }

}

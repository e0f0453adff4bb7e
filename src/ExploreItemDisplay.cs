/*
 * Shows one exploration reward entry, adding a level lock and buff percentages to ItemDisplay.
 * setItem compares the item type against level thresholds and shows the lock overlay when the
 * discovery level is too low. infoExtention then checks that overlay: it either appends the unlock
 * level to the info text or prefixes the text with the drop probability and any matching buff.
 * setBuffedEffect must be called before infoExtention runs on an unlocked item, because that path
 * reads the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExploreItemDisplay : ItemDisplay {
    public UIIcon uiLock;
    public UIIcon uiBlack;
    public UILabel probabilityBuff;
    /// <summary>
    /// Level shown in the lock hint; it only has meaning while uiLock is visible.
    /// </summary>
    private int levelRestrict;
    /// <summary>
    /// Buff values keyed by DiscoverBuffSet names.
    /// </summary>
    private Dictionary<string, float> buffedEffect;

    public void setItem(Discovery discovery, ItemInfoObject item) {
        uiLock.hide();
        uiBlack.hide();
        // Type 2 needs level 2, types 1001–1998 need level 3 and type 1999 needs level 4; other
        // types never lock. Example: type 1500 at level 2 sets levelRestrict to 3 and shows the
        // lock.
        if (item.type == 2) {
            if (discovery.level < 2) {
                levelRestrict = 2;
                uiLock.show(); 
                uiBlack.show();
            }
        }
        else if (item.type > 1000 && item.type < 1999) {
            if (discovery.level < 3) {
                levelRestrict = 3;         
                uiLock.show(); 
                uiBlack.show();
            }
        }
        else if (item.type == 1999) {
            if (discovery.level < 4) {
                levelRestrict = 4;
                uiLock.show();
                uiBlack.show();
            }
        }
        base.setItem(item);
    }

    public override void infoExtention () {
        if (!uiLock.isHiding()) {
            string itemInfo = infoLabel.text;

            string targetEnd = "</color>";
            // The text is inserted right after the first closing color tag. If there is none,
            // IndexOf returns -1 and the insert lands at index 7.
            int insertPos = itemInfo.IndexOf(targetEnd);
            insertPos += targetEnd.Length ;
            
            itemInfo = itemInfo.Insert(insertPos, string.Format("<color=#8D8D8DFF>(LV{0} {1})</color>", levelRestrict, DatabaseManager.getRuntime().localeString("dialogs", "exploreRewardOpen", "title")));
            infoLabel.setText(itemInfo);
        }
        else {
            // The ranges are exclusive: 101–109 claw, 111–119 scale, 121–129 attack, 131–139
            // shield. Types 110, 120 and 130 get no buff.
            float buff = 0f;
            if( data.type == 2 && buffedEffect.ContainsKey(DiscoverBuffSet.SoulgemUp.ToString()) ) {
                buff = buffedEffect[DiscoverBuffSet.SoulgemUp.ToString()];
            } 
            else if ( data.type > 100 && data.type < 110 &&  buffedEffect.ContainsKey(DiscoverBuffSet.RuneOfClawUp.ToString()) ){
                buff = buffedEffect[DiscoverBuffSet.RuneOfClawUp.ToString()];
            }
            else if ( data.type > 110 && data.type < 120 &&  buffedEffect.ContainsKey(DiscoverBuffSet.RuneOfScaleUp.ToString()) ){
                buff = buffedEffect[DiscoverBuffSet.RuneOfScaleUp.ToString()];
            }
            else if ( data.type > 120 && data.type < 130 &&  buffedEffect.ContainsKey(DiscoverBuffSet.RuneOfAttackUp.ToString()) ){
                buff = buffedEffect[DiscoverBuffSet.RuneOfAttackUp.ToString()];
            }
            else if ( data.type > 130 && data.type < 140 &&  buffedEffect.ContainsKey(DiscoverBuffSet.RuneOfShieldUp.ToString()) ){
                buff = buffedEffect[DiscoverBuffSet.RuneOfShieldUp.ToString()];
            }
            else if ( data.type == 1999 &&  buffedEffect.ContainsKey(DiscoverBuffSet.SoulDinoDouble.ToString()) ){
                buff = buffedEffect[DiscoverBuffSet.SoulDinoDouble.ToString()];
            }
            if (buff > 0f) {
                probabilityBuff.show();
                // A buff of 0.25 displays as 25%.
                probabilityBuff.text = buff * 100 + "%";
            }

            string itemInfo = infoLabel.text;
            string targetEnd = "</color>";
            int insertPos = itemInfo.IndexOf(targetEnd);
            insertPos += targetEnd.Length;

            // For type 1999 the buff is described as a soul bonus in parentheses; otherwise it is
            // appended as "+ N%". Example: probability 0.05 with buff 0.1 shows 5% + 10%.
            if ( data.type == 1999 && buff > 0f) {
                itemInfo =  "<color=#2CD600FF>[" + string.Format(DatabaseManager.getRuntime().localeString("dialogs", "exploreReward", "probability") + " {0}%", getItem().probability * 100f) + " ( " + probabilityBuff.text + " " +  DatabaseManager.getRuntime().localeString("dialogs", "exploreReward", "bonusForSoul")+ ") ]</color><p>" + itemInfo;
            }
            else {
                itemInfo = "<color=#2CD600FF>[" + string.Format(DatabaseManager.getRuntime().localeString("dialogs", "exploreReward", "probability") + " {0}%", getItem().probability * 100f) + (buff > 0f ?  " + " + probabilityBuff.text : string.Empty) + " ]</color><p>" + itemInfo;
            }
            infoLabel.setText(itemInfo);
        }
    }

    public void setBuffedEffect( Dictionary<string, float> buffedEffect) {
        this.buffedEffect = buffedEffect;
    }

    public override void hide() {
        uiLock.hide();
        uiBlack.hide();  
        probabilityBuff.hide();   
        base.hide();   
    }
}

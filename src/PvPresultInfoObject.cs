/*
 * Carries the outcome of one battle to its consumer: the id, a result code, a unit id, a rematch
 * flag, a star level, the reward list and a battle item use count. A single constructor passes all
 * of these to init.
 */
using System;
using System.Collections.Generic;
using LitJson;

[Serializable]
public class PvPresultInfoObject
{
    public long pvpID;
    public int result;
    public int dinoID;
    public bool quickRematch = false;
    public int pveStarLevel;
    public List<ItemInfoObject> passGifts = new List<ItemInfoObject>();
    public int useBattleItemTimes;

    public PvPresultInfoObject()
    {

    }

    /// <summary>
    /// pveStarLevel becomes -1 when the caller leaves it out.
    /// </summary>
    public PvPresultInfoObject(long pvpID, int result, int dinoID, bool quickRematch, List<ItemInfoObject> passGifts, int useBattleItemTimes, int pveStarLevel = -1)
    {
        init(pvpID, result, dinoID, quickRematch, passGifts, useBattleItemTimes, pveStarLevel);
    }

    private void init(long pvpID, int result, int dinoID, bool quickRematch, List<ItemInfoObject> passGifts, int useBattleItemTimes, int pveStarLevel)
    {
        this.pvpID = pvpID;
        this.result = result;
        this.dinoID = dinoID;
        this.quickRematch = quickRematch;
        this.pveStarLevel = pveStarLevel;
        // Stores the caller's list reference rather than a copy, so later changes to that list
        // show up here, and the list created at declaration is discarded.
        this.passGifts = passGifts;
        this.useBattleItemTimes = useBattleItemTimes;
    }
}

/*
 * Decides whether one dino record passes a set of conditions. Filter kinds given to the
 * constructor or to add are combined with AND, and an ID exclusion list is checked before any of
 * them. The static factories return preset combinations.
 */
using UnityEngine;
using System.Collections.Generic;

public class DinoFilter {
    List<DinoFilterType> filters = new List<DinoFilterType>();
    /// <summary>
    /// IDs listed here fail test whatever the filters say; the list is public so callers can fill
    /// it after building the filter.
    /// </summary>
    public List<int> tabuIDs = new List<int>();

    public DinoFilter() { }
    public DinoFilter(params DinoFilterType[] filters) {
        this.add(filters);
    }

    public void add(params DinoFilterType[] filters) {
        this.filters.AddRange(filters);
    }
    /// <summary>
    /// Checks the exclusion list first, then each filter in the order added, stopping at the first
    /// that fails. With no filters and no excluded IDs every record passes; a filter kind added
    /// twice just repeats its check.
    /// </summary>
    public bool test(DinoDynamicInfoObject dio) {
        if(tabuIDs.FindIndex(x => { return x == dio.id; }) != -1) return false;

        bool pass = true;
        foreach(DinoFilterType dft in filters) {
            switch(dft) {
                case DinoFilterType.inZoo:
                    if(dio.dinoZooID < 0) pass = false;
                    break;
                case DinoFilterType.notInZoo:
                    if(dio.dinoZooID >= 0) pass = false;
                    break;
                case DinoFilterType.notLocked:
                    if(dio.isLocked) pass = false;
                    break;
                case DinoFilterType.undiscoverying:
                    if(dio.discoverId > 0) pass = false;
                    break;
                case DinoFilterType.unequipped:
                    if(dio.isEquipped) pass = false;
                    break;
                case DinoFilterType.notInHOC:
                    if(dio.isInHOC) pass = false;
                    break;
                case DinoFilterType.notSoulLevelLocked:
                    if(dio.isSoulLevelLocked()) pass = false;
                    break;
                case DinoFilterType.soulExpCouldObtain:
                    if(!Dino.isSoulExpCouldObtain(dio)) pass = false;
                    break;
                case DinoFilterType.notExpAndSoulDino:
                    // A fixed threshold: staticDataID 995 passes, while 996 and above fail.
                    if(dio.staticDataID >= 996) pass = false;
                    break;
            }
            if(!pass) break;
        }
        return pass;
    }
    /// <summary>
    /// Each factory call builds a new instance, so filling tabuIDs on one result leaves the others
    /// untouched.
    /// </summary>
    public static DinoFilter filterForBattle() {
        return new DinoFilter(DinoFilterType.inZoo, DinoFilterType.undiscoverying, DinoFilterType.unequipped, DinoFilterType.notInHOC);
    }
    public static DinoFilter filterForAltar() {
        return new DinoFilter(DinoFilterType.notInZoo, DinoFilterType.undiscoverying, DinoFilterType.unequipped, DinoFilterType.notLocked, DinoFilterType.notInHOC);
    }
    public static DinoFilter filterForPutInHOC() {
        return new DinoFilter(DinoFilterType.undiscoverying, DinoFilterType.unequipped, DinoFilterType.soulExpCouldObtain, DinoFilterType.notInHOC, DinoFilterType.notExpAndSoulDino);
    }
}

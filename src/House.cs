/*
 * Base class for placed houses: initialize binds the managers and the house's dynamic data, then
 * looks up its static settings by type and current level. The properties read straight from the
 * dynamic data, and subclasses can override them. initialize must therefore run before any of them
 * is read.
 */
using UnityEngine;
using System.Collections.Generic;

public class House : MonoBehaviour {
    public DatabaseManager dbManager;
    public TribalManager tribalManager;
    public HouseManager houseManager;
    public PeopleManager peopleManager;

    public HouseStaticInfoObject staticData {
		get;
		protected set;
	}

	public HouseDynamicInfoObject dynamicData {
		get;
		protected set;
	}

    public virtual int id
    {
        get
        {
            return dynamicData.id;
        }
    }

	public virtual string name {
		get {
			// The name is localised using the HouseType enum name for this type.
			return dbManager.localeString("houseNames", ((HouseType)type).ToString());
		}
	}

	public virtual int type {
		get {
			return dynamicData.type;
		}
	}

    public virtual bool isInConstruction
    {
        get
        {
            return dynamicData.profitType == (int)DatabaseManager.ProfitType.constructing;
        }
    }

	public virtual int positionID {
		get {
			return dynamicData.positionID;
		}
		set {
			dynamicData.positionID = value;
		}
	}

	public virtual int maxCapacity {
	    get {
	      return dynamicData.livingAreaSize;
	    }
	}

    public virtual List<int> peopleInHouse
    {
        get
        {
            return dynamicData.peopleInHouse;
        }
    }

    protected virtual void updateHouseStaticInfoObject() {
		if(dbManager == null) {
			Debug.LogError("Accessing un-initialized database");
			return;
		}

		// Settings are indexed by type and then by level, so they match the level present when
		// this runs.
		staticData = dbManager.houseSettings[type][dynamicData.level];
	}

	public virtual void initialize(TribalManager tribalManager, HouseDynamicInfoObject data) {
		dbManager = DatabaseManager.getRuntime();
        this.tribalManager = tribalManager;
        houseManager = tribalManager.houseManager;
        peopleManager = tribalManager.peopleManager;
		dynamicData = data;
		updateHouseStaticInfoObject();
	}

	public Vector3 getDoorPosition() {
		Transform door = transform.Find("Door");
		if (door != null) {
			return door.position;
		} else {
			// Without a Door child, the door is taken to be one unit to the right of the house.
			return transform.position + Vector3.right * 1;
		}
	}
}

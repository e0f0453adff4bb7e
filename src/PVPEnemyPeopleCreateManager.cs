/*
 * Spawns enemy villagers for a PvP match and switches their state. initialize must run first,
 * because it fetches the database, atlas, tribal and house managers that cteatEnemyPeople uses.
 * The created EnemyPeople are kept in one list, which the state setters and the remove method
 * walk.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPEnemyPeopleCreateManager : MonoBehaviour
{
	DatabaseManager dbmanager;
	PeopleAtlasManager pamanager;
	TribalManager tribalManager;
	HouseManager houseManager;
	List<EnemyPeople> enemyPeopleList = new List<EnemyPeople>();
	int peopleMaxNumber = 16;
	int peopleMinNumber = 3;
	bool time;
	Transform waterMoveEffect;

	void Start()
	{

	}

	void Update()
	{

	}

	public void initialize()
	{
		dbmanager = DatabaseManager.getRuntime();
		pamanager = dbmanager.gameObject.GetComponent<PeopleAtlasManager>();
		pamanager.initialize();

		tribalManager = GameObject.Find("Managers").GetComponent<TribalManager>();
		houseManager = GameObject.Find("Managers").GetComponent<HouseManager>();

	}

	public void cteatEnemyPeople()
	{
		List<Tower> housesCopy = new List<Tower>();
		Tower totemHouse = null;
		for (int i = 0; i < houseManager.towers.Count; i++)
		{
			if (houseManager.towers[i].type == (int)HouseType.voodooTower)
			{
				housesCopy.Add(houseManager.towers[i]);
			}
			if (houseManager.towers[i].type == (int)HouseType.totem)
			{
				totemHouse = houseManager.towers[i];
			}
		}

		// Three villagers are made per voodoo tower, with at least 3 when there are none and at
		// most 16. For example, 4 towers give 12, and 7 towers give 21, which is capped to 16.
		int createPeopleNumber = housesCopy.Count * 3;
		if (createPeopleNumber == 0)
		{
			createPeopleNumber = peopleMinNumber;
		}
		if (createPeopleNumber > peopleMaxNumber)
		{
			createPeopleNumber = peopleMaxNumber;
		}

		waterMoveEffect = Resources.Load<Transform>("PVP/Water/WaterMovingEffect");

		for (int i = 0; i < createPeopleNumber; i++)
		{
			// Every villager is built from the same fixed data, then gets its loop index as id
			// plus a rolled name and avatar.
			People peopleObj = new People(new People.Data(1, People.Gender.female, string.Empty, People.Profession.boulderThrower, 1, 1, 0, Element.none, 1F, 1F, 1F, 1F, 1, new int[] { }, new People.Data.Avatar(1, 1, 1)));
			peopleObj.setId(i);
			peopleObj.rollAName();
			peopleObj.rollAvatar();

			Villager villager = ((Transform)Instantiate(Resources.Load<Transform>("People/People"), Vector3.zero, Quaternion.identity)).GetComponent<Villager>();
			villager.initialize(peopleObj, tribalManager.tribe.country, false);

			EnemyPeople enemyPeople = villager.gameObject.AddComponent<EnemyPeople>();
			villager.gameObject.AddComponent<MoveController_Soldier>();

			// Villagers are shared out round-robin over the voodoo towers, or over every tower
			// when none exist. Each is also given the last totem found, or null if there is none.
			if (housesCopy.Count != 0)
				enemyPeople.init(housesCopy[i % housesCopy.Count],totemHouse);
			else
				enemyPeople.init(houseManager.towers[i % houseManager.towers.Count],totemHouse);

			enemyPeopleList.Add(enemyPeople);

			if (PVPGameManager.getRuntime().isInWaterWoald == true)
			{
				Transform effectObj = Instantiate(waterMoveEffect);
				WaterEffectController waterEffectController = effectObj.GetComponent<WaterEffectController>();
				waterEffectController.followTransForm = enemyPeople.transform;


				enemyPeople.onDestroyDelegateList += waterEffectController.removeWaterEffect;

			}
		}
	}

	public void setPeopleIdleState()
	{
		for (int i = 0; i < enemyPeopleList.Count; i++)
		{
			enemyPeopleList[i].peopleIdle();
		}
	}

	public void setPeopleScaredState()
	{
		// The time flag makes this run only once per manager; later calls do nothing.
		if (time == true)
			return;
		time = true;
		for (int i = 0; i < enemyPeopleList.Count; i++)
		{
			enemyPeopleList[i].peopleScared();
		}
	}

	public void remmoveAllEnemyPeople()
	{
		// The i--, i++ pair leaves i at 0, so each pass removes and destroys the current head
		// until the list is empty.
		for (int i = 0; i < enemyPeopleList.Count; i--, i++)
		{
			EnemyPeople enemyPeople = enemyPeopleList[i];
			enemyPeopleList.Remove(enemyPeople);
			Destroy(enemyPeople.gameObject);
		}
	}
}

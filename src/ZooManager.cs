/*
 * Lays out the tribe's houses left to right along the ground and places the lab, build sign,
 * backdoor and war tower around them. initialize creates each saved house one at a time, waiting
 * for each, and then places the other pieces relative to slot positions and to the last house.
 * startBuilding adds a house at the next slot, saves it and charges its cost. getPositionX turns a
 * slot number into the x coordinate that each placement uses.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ZooManager : MonoBehaviour{
	public const float totemWidth = 51;
	public const float landWidth  = 11.8f;
	
	private DatabaseManager dbManager;
	private TribalManager tribalManager;
	private Transform zooLayer;
	
	
	public DinoLab dinoLab;
	public BuildZooSign buildZooSign;
	public Backdoor backdoor;
	public NationWarTower warTower;
	
	public Transform zooPrefab;
	public List<Zoo> zoos = new List<Zoo>();
	
	public float ground {private set; get;}
	
	public float layer {private set; get;}
	
	/// <summary>
	/// Expects at least one saved house, since the backdoor is placed from the last one: 15 units
	/// to its right when a build sign takes the next slot, 8.2 otherwise.
	/// </summary>
	public IEnumerator initialize(TribalManager tribalManager){
		dbManager = DatabaseManager.getRuntime();
		this.tribalManager = tribalManager;
		zooLayer = GameObject.Find("HouseLayer").transform;
		
		ground = tribalManager.ground;
		zooPrefab = Resources.Load<Transform>("DinoZoos/DinoZoo");
		foreach(DinoZooInfoObject zi in tribalManager.tribe.dinoZoos){
			yield return StartCoroutine(instantiateZoo(zi, null));
		}
		
		Transform dinoLabPrefab = Resources.Load<Transform> ("DinoZoos/DinoLab");
		dinoLab = (Instantiate(dinoLabPrefab, getPosition(1) + Vector3.left * 7.5f, Quaternion.identity) as Transform).GetComponent<DinoLab>();

		if (isExpandable()){
			Transform buildZooSignPrefab = Resources.Load<Transform> ("Houses/Enter/BuildZooSign");
			
			buildZooSign = (Instantiate(buildZooSignPrefab, getPosition(zoos.Count + 1) + Vector3.left,  Quaternion.identity) as Transform).GetComponent<BuildZooSign>();
			buildZooSign.initialize(tribalManager);
		}

		Transform backdoorPrefab = Resources.Load<Transform> ("DinoZoos/Backdoor");
		backdoor = (Instantiate(backdoorPrefab, zoos[zoos.Count - 1].transform.position + Vector3.right * (isExpandable() ? 15 : 8.2f),  Quaternion.identity) as Transform).GetComponent<Backdoor>();
		
		Transform warTowerPrefab = Resources.Load<Transform> ("NationWar/NationWarTower");
		warTower = (Instantiate(warTowerPrefab, backdoor.transform.position + new Vector3(7, 0, 0),  Quaternion.identity) as Transform).GetComponent<NationWarTower>();
		warTower.initialize();
	}
	
	/// <summary>
	/// The callback receives the zoo only after its initialize has finished and it has been added
	/// to the list.
	/// </summary>
	public IEnumerator instantiateZoo(DinoZooInfoObject zi, Action<Zoo> setZoo){
		Transform t = Instantiate(zooPrefab, getPosition(zi.positionID), zooPrefab.localRotation) as Transform;
		
		Zoo z = t.GetComponent<Zoo>();
		yield return StartCoroutine(z.initialize(tribalManager, zi));
		zoos.Add(z);
		
		if (setZoo != null)
			setZoo(z);
	}
	
	public void destroy(){		
		foreach(Zoo zoo in zoos){
			zoo.destroy();
		}
		if (dinoLab != null){
			Destroy(dinoLab.gameObject);
		}
		if (buildZooSign != null){
			Destroy(buildZooSign.gameObject);
		}
		if (backdoor != null){
			Destroy(backdoor.gameObject);
		}
		if (warTower != null){
			Destroy(warTower.gameObject);
		}
		// Removes only this component, not its GameObject.
		Destroy(this);
	}
	
	public IEnumerator startBuilding(){
		DinoZooInfoObject zi = new DinoZooInfoObject();
		// Slots run 1, 2, 3..., so with three houses the new one gets slot 4.
		zi.positionID = tribalManager.zooManager.zoos.Count + 1; // 1st zoo position id = 1.
		zi.profitStartTime = DatabaseManager.now;
		
		tribalManager.tribe.dinoZoos.Add(zi);
		
		Zoo target = null;
		yield return StartCoroutine(tribalManager.zooManager.instantiateZoo(zi, delegate(Zoo z){
			target = z;
		}));
		
		// The save runs without waiting; wood and stone from the house settings entry at [7][1]
		// are deducted straight after.
		StartCoroutine(DBCcreateDinoZooExt.createDinoZoo(dbManager, zi));
		
		int wood  = dbManager.houseSettings[7][1].requiredWood;
		int stone = dbManager.houseSettings[7][1].requiredStone;
		
		dbManager.tribeInfo.wood  -= wood;
		dbManager.tribeInfo.stone -= stone;
		
		tribalManager.expandZoo();
		tribalManager.gainExp(DatabaseManager.EventType.createZoo);

		dbManager.missionCenter.updateMissionProgress();
		
		// Set last, so the ribbon hint shows only once the house is fully set up.
		target.newConstructed = true;
	}
	
	public Vector3 getPosition(int positionID){
		return new Vector3(getPositionX(positionID), ground, zooLayer.position.z);
	}
	
	public static float getPositionX(float positionID){
		// Slot 0 maps to 0; otherwise 51 + 11.8 × slot − 5.9, so slot 1 is at 56.9 and slot 2 at
		// 68.7.
		if (positionID == 0){return 0;}
		return totemWidth + landWidth * positionID - 5.9f;
	}
	
	public bool isExpandable(){
		return zoos.Count < tribalManager.dbManager.buildLimit[tribalManager.dbManager.buildLimit.Count].dinoZoo;
	}
	
	/// <summary>
	/// Returns the first flagged house in list order, or null.
	/// </summary>
	public Zoo getNewConstructedZoo(){
		foreach(Zoo z in zoos){
			if (z.newConstructed){
				return z;
			}
		}
		return null;
	}
	
}

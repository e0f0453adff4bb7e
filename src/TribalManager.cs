/*
 * Holds the shared managers and layout of one displayed tribe. initialize stores the tribe data,
 * adds the people, house and zoo manager components to this object and creates the weather
 * controller under it. The background, ground and boundary are filled in later by the creator.
 * expandSpace and expandZoo widen the horizontal boundary, shift the objects at that edge and keep
 * the camera's drag limits equal to the boundary.
 */
using UnityEngine;

public class TribalManager : MonoBehaviour
{
	public DatabaseManager dbManager { get; private set; }
	public PeopleManager peopleManager { get; private set; }
	public HouseManager houseManager { get; private set; }
	public ZooManager zooManager { get; private set; }
	public CameraControl cameraCtrl { get; set; }
	public Background background { get; set; }
	public Transform weatherCtrl { get; set; }

	public TribalInfoObject tribe { get; set; }
	public GuildSummaryInfoObject guildsummaryInfo{ get; set; }
	public Rect tribalBoundary { get; set; }
	public float ground { get; set; }

	#region InitializeRelated
	public void initialize(TribalInfoObject tribe, GuildSummaryInfoObject guildsummaryInfo)
	{
		this.tribe = tribe;
		this.guildsummaryInfo = guildsummaryInfo;

		dbManager = DatabaseManager.getRuntime();

		peopleManager = gameObject.AddComponent<PeopleManager>();
		houseManager = gameObject.AddComponent<HouseManager>();
		zooManager = gameObject.AddComponent<ZooManager>();
		
		this.cameraCtrl = CameraControl.getRuntime();

		// Instantiate Weather controller for flag control
		weatherCtrl = Instantiate(Resources.Load<Transform>("Background/WeatherController")) as Transform;
		// Parenting the weather controller here ties its lifetime to this object, which destroy
		// removes.
		weatherCtrl.parent = transform;
	}
	#endregion

	public void gainExp(DatabaseManager.EventType eventType) {
		tribe.tribalExp += dbManager.eventExp[(int)eventType];
	}

	public void expandSpace() {
		// Moves the left edge 3.4 further left and keeps the right edge in place. For example,
		// xMin -10 with width 20 becomes xMin -13.4 with width 23.4, still ending at 10. The y
		// passed in is yMax, which equals y for the zero-height boundary TribeCreator sets.
		tribalBoundary = new Rect(tribalBoundary.xMin - 3.4f, tribalBoundary.yMax, tribalBoundary.width + 3.4f, tribalBoundary.height);
		background.tribeLeftBound -= 3.4f;
		cameraCtrl.mouseBoundary = tribalBoundary;
		
		var guildSign = GameObject.Find("GuildSign(Clone)");
		if (guildSign != null) {
			guildSign.transform.position += Vector3.left * 3.4f;
		}

		var frontGate = GameObject.Find("Frontgate(Clone)");
		if (frontGate != null) {
			frontGate.transform.position += Vector3.left * 3.4f;
		}

		var stopSign = GameObject.Find("StopSign(Clone)");
		if (stopSign != null) {
			stopSign.transform.position += Vector3.left * 3.4f;
		}

		var postOffice = GameObject.Find("PostOffice(Clone)");
		if (postOffice != null) {
			postOffice.transform.position += Vector3.left * 3.4f;
		}

		var expandSign = GameObject.Find("ExpandSign(Clone)");
		if (expandSign != null) {
			expandSign.transform.position += Vector3.left * 3.4f;
		}

		var people = GetComponent<SLGpeopleManager>();
		if (people != null) {
			people.expandSpace();
		}
	}

	public void expandZoo() {
		var zooExpandable = zooManager.isExpandable();

		// The right edge grows by 11.8 while another zoo can still be added, and by 5.9 otherwise.
		// These are the same steps TribeCreator uses for the initial right boundary.
		tribalBoundary = new Rect(tribalBoundary.xMin, tribalBoundary.yMax, tribalBoundary.width + 11.8f * (zooExpandable ? 1 : 0.5f), tribalBoundary.height);

		background.tribeRightBound += 11.8f * (zooExpandable ? 1 : 0.5f);
		cameraCtrl.mouseBoundary = tribalBoundary;

		var zooSign = GameObject.Find("BuildZooSign(Clone)");
		if (zooSign != null) {
			// When no further expansion is possible, the build sign is removed and the backdoor
			// moves 5 instead of 11.8.
			if (zooExpandable)
				zooSign.transform.position += Vector3.right * 11.8f;
			else
				Destroy(zooSign);
		}

		var backdoor = GameObject.Find("Backdoor(Clone)");
		if (backdoor != null) {
			if (zooExpandable)
				backdoor.transform.position += Vector3.right * 11.8f;
			else
				backdoor.transform.position += Vector3.right * 5f;

			GetComponent<SLGpeopleManager>().resetBackpackerPosition();
		}

		var LeagueWarTower = GameObject.Find("NationWarTower(Clone)");
		if (LeagueWarTower != null) {
			// The tower is placed 7 to the right of the backdoor's already-shifted position.
			LeagueWarTower.transform.position = backdoor.transform.position + Vector3.right * 7;
		}

	}

	public DinoDynamicInfoObject getDinoByPeopleId(int peopleId) {
		foreach (var dino in tribe.dinos) {
			// List.Find returns 0 when nothing matches, and a match equals peopleId itself, so
			// only positive ids can be found.
			if (dino.equipPeopleIds.Find(x => x == peopleId) > 0) {
				return dino;
			}
		}
		return null;
	}

	/// <summary>
	/// Tears down the sub-managers first, then the background, then this object with everything
	/// parented to it.
	/// </summary>
	public void destroy() {
		peopleManager.destroy();

		houseManager.destroy();
		zooManager.destroy();

		Destroy(background.gameObject);
		Destroy(gameObject);
	}
}

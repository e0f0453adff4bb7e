using UnityEngine;

/// <summary>
/// The house of chiefs beside the houses: the finished house (HOCavatar) once its construction
/// missions are done, the building site (HOCconstruction) before.
/// </summary>
public class HouseOfChiefs : MonoBehaviour
{
	public TribalManager tribalManager { get; private set; }

	/// <summary>
	/// Makes the finished house or the building site, as far as the tribe's construction missions
	/// have come, at pos.
	/// </summary>
	public static HouseOfChiefs createAt(Vector3 pos)
	{
		bool completed = DatabaseManager.getRuntime().missionCenter.isHOCconstructionCompleted();
		string path = completed ? "Houses/HouseOfChiefs" : "Houses/HOCconstruction";
		Transform t = Instantiate(Resources.Load<Transform>(path), pos, Quaternion.identity) as Transform;
		return t.GetComponent<HouseOfChiefs>();
	}

	public virtual void initialize(TribalManager tribalManager)
	{
		this.tribalManager = tribalManager;
	}
}

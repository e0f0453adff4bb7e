/*
 * Plays a one-shot repair effect over a damaged tower, then destroys itself. Create instantiates
 * the prefab and fills fireRange and firePoints. Start reads these on its first frame to place the
 * smoke and one watering animation per fire point. Invoke callbacks chain the stages: watering for
 * WAIT_WATERING_TIME, then smoke for one second. Last, a hammer jumps through three poses inside
 * fireRange before the object is removed.
 */
using UnityEngine;

public class TowerRepairAnimation : MonoBehaviour {

	/// <summary>
	/// Length of the watering stage in seconds; TowerRepairDialog waits the same time before hiding
	/// the tower's fire.
	/// </summary>
	public const float WAIT_WATERING_TIME = 1.4f;

	public SkeletonAnimation wateringAnimePrototype;
	public Animator hammerAnime;
	public ParticleSystem extinguishingSmoke;
	public Rect fireRange;
	public Vector2[] firePoints;

	/// <summary>
	/// The fields are assigned right after instantiation and before Start runs, so Start sees the
	/// given range and points.
	/// </summary>
	public static TowerRepairAnimation Create(Rect fireRange, Vector2[] firePoints) {
		var go = Instantiate(Resources.Load("UI/HouseDialog/TowerRepairAnimation")) as GameObject;
		var anime = go.GetComponent<TowerRepairAnimation>();
		anime.fireRange = fireRange;
		anime.firePoints = firePoints;
		return anime;
	}

	void Start() {
		hammerAnime.gameObject.SetActive(false);
		// The smoke is centred at half the range's size, and its emission box spans the whole
		// range. It stays stopped until the watering stage ends.
		extinguishingSmoke.transform.localPosition = new Vector3(fireRange.width / 2f, fireRange.height / 2f, 0f);
		var shape = extinguishingSmoke.shape;
		shape.box = new Vector3(fireRange.width, fireRange.height, 0f);
		extinguishingSmoke.Stop();

		// The first fire point reuses the prototype itself. Each further point gets a clone under
		// the same parent with the prototype's rotation and scale, so N points give N watering
		// animations.
		for (int i = 0; i < firePoints.Length; i++) {
			SkeletonAnimation sAnime;
			if (i == 0) {
				sAnime = wateringAnimePrototype;
			}
			else {
				sAnime = Instantiate(wateringAnimePrototype.gameObject).GetComponent<SkeletonAnimation>();
				sAnime.transform.SetParent(wateringAnimePrototype.transform.parent);
				sAnime.transform.localEulerAngles = wateringAnimePrototype.transform.localEulerAngles;
				sAnime.transform.localScale = wateringAnimePrototype.transform.localScale;
			}
			sAnime.transform.localPosition = ((Vector3)firePoints[i]) + new Vector3(0f, -0.6f, 0f);
			sAnime.state.SetAnimation(0, "shower", false);
		}
		SFXspeaker.play(gameObject, "click");
		// Invoke finds methods by their name string, so renaming onWateringEnd or onHammerRepair
		// breaks the chain without any error.
		Invoke("onWateringEnd", WAIT_WATERING_TIME);
	}

	void onWateringEnd() {
		SFXspeaker.play(gameObject, "repair_water");
		extinguishingSmoke.Play();
		Invoke("onHammerRepair", 1f);
	}

	void onHammerRepair() {
		SFXspeaker.play(gameObject, "repair_hammer");
		hammerAnime.gameObject.SetActive(true);
		hammerAnime.speed = 2f;
		hammerAnime.Play("ItemWorking");
		hammerAnime.transform.localScale = new Vector3(-1f, 1f, 1f);
		// The hammer poses are fractions of fireRange's width and height: (0.2, 0.3), then (0.7,
		// 0.5), then (0.3, 0.8). An x scale of -1 mirrors the hammer.
		hammerAnime.transform.localPosition = new Vector3(fireRange.x + fireRange.width * 0.2f, fireRange.y + fireRange.height * 0.3f, 0f);
		// Each pose lasts two animation loops at double speed. A 0.5 s clip at speed 2 gives 0.25
		// s per loop and 0.5 s per pose, so the three poses take 1.5 s before onRepairAnimeEnd.
		var delayDuration = (hammerAnime.GetCurrentAnimatorStateInfo(0).length / hammerAnime.speed) * 2.0f;
		CocosAction.RunAction(gameObject, CCSequence.Create(
			CCDelayTime.Create(delayDuration),
			CCSetScale.Create(hammerAnime.gameObject, new Vector3(1f, 1f, 1f)),
			CCSetPosition.Create(hammerAnime.gameObject, new Vector3(fireRange.x + fireRange.width * 0.7f, fireRange.y + fireRange.height * 0.5f, 0f), CCCoordinate.Local),
			CCDelayTime.Create(delayDuration),
			CCSetScale.Create(hammerAnime.gameObject, new Vector3(-1f, 1f, 1f)),
			CCSetPosition.Create(hammerAnime.gameObject, new Vector3(fireRange.x + fireRange.width * 0.3f, fireRange.y + fireRange.height * 0.8f, 0f), CCCoordinate.Local),
			CCDelayTime.Create(delayDuration),
			CCCallFunc.Create(onRepairAnimeEnd)
		));
	}

	void hammerAnime01() {
		hammerAnime.transform.localScale = new Vector3(-1f, 1f, 1f);
		hammerAnime.transform.localPosition = new Vector3(fireRange.x + fireRange.width * 0.2f, fireRange.y + fireRange.height * 0.3f, 0f);
		Invoke("hammerAnime02", hammerAnime.GetCurrentAnimatorStateInfo(0).length * 2.0f / hammerAnime.speed);
	}

	void hammerAnime02() {
		hammerAnime.transform.localScale = new Vector3(1f, 1f, 1f);
		hammerAnime.transform.localPosition = new Vector3(fireRange.x + fireRange.width * 0.7f, fireRange.y + fireRange.height * 0.5f, 0f);
		Invoke("hammerAnime03", hammerAnime.GetCurrentAnimatorStateInfo(0).length * 2.0f / hammerAnime.speed);
	}

	void hammerAnime03() {
		hammerAnime.transform.localScale = new Vector3(-1f, 1f, 1f);
		hammerAnime.transform.localPosition = new Vector3(fireRange.x + fireRange.width * 0.3f, fireRange.y + fireRange.height * 0.8f, 0f);
		Invoke("onRepairAnimeEnd", hammerAnime.GetCurrentAnimatorStateInfo(0).length * 2.0f / hammerAnime.speed);
	}

	void onRepairAnimeEnd() {
		Destroy(gameObject);
	}

	/// <summary>
	/// Editor view: a blue box for fireRange and red dots for the fire points, both relative to the
	/// object's position. For example, x 1, y 0, width 2 and height 4 draw a 2 by 4 box centred at
	/// (2, 2).
	/// </summary>
	void OnDrawGizmos() {
		Gizmos.color = Color.blue;

		var size = new Vector2(fireRange.width, fireRange.height);
		var position = new Vector2(fireRange.x, fireRange.y);
		position += size * 0.5f;

		Gizmos.DrawWireCube(transform.position + (Vector3)position, (Vector3)size);

		Gizmos.color = Color.red;
		for (int i = 0; i < firePoints.Length; i++) {
			Gizmos.DrawSphere(transform.position + (Vector3)firePoints[i], 0.1f);
		}
	}
}

using UnityEngine;

/// <summary>
/// Turns the object about z at a steady speed, for a time or for as long as it stays.
/// </summary>
public class SpinEffect : MonoBehaviour {

	float duration;
	float degreesPerSecond;
	float timer;
	bool running;

	/// <summary>
	/// Spins at degreesPerSecond (negative turns clockwise) for duration seconds, then removes
	/// itself; a negative duration spins until the component is destroyed.
	/// </summary>
	public SpinEffect begin(float duration, float degreesPerSecond) {
		this.duration = duration;
		this.degreesPerSecond = degreesPerSecond;
		timer = 0;
		running = true;
		return this;
	}

	void Update() {
		if (!running) {
			return;
		}

		float dt = Time.deltaTime;
		if (duration >= 0 && timer + dt >= duration) {
			// The last step turns only the time left, so the full turn comes out exact.
			transform.Rotate(new Vector3(0, 0, degreesPerSecond * Mathf.Max(0, duration - timer)));
			running = false;
			Destroy(this);
			return;
		}

		timer += dt;
		transform.Rotate(new Vector3(0, 0, degreesPerSecond * dt));
	}
}

using UnityEngine;

/// <summary>
/// Vibrates the object back and forth on x and y at set rates, for a time or until reset. The
/// offset is added on top of other movement.
/// </summary>
public class BuzzEffect : MonoBehaviour {

	float duration;
	float frequencyX;
	float frequencyY;
	float amplitudeX;
	float amplitudeY;

	float timer;
	bool running;
	Vector3 appliedOffset;

	/// <summary>
	/// Vibrates for duration seconds, or until reset when duration is negative, frequencyX and
	/// frequencyY times a second, by up to amplitudeX and amplitudeY world units.
	/// </summary>
	public BuzzEffect begin(float duration, float frequencyX, float frequencyY, float amplitudeX, float amplitudeY) {
		this.duration = duration;
		this.frequencyX = frequencyX;
		this.frequencyY = frequencyY;
		this.amplitudeX = amplitudeX;
		this.amplitudeY = amplitudeY;

		timer = 0;
		appliedOffset = Vector3.zero;
		running = true;
		return this;
	}

	/// <summary>
	/// Takes the offset off the object and stops the vibration.
	/// </summary>
	public void reset() {
		if (running) {
			transform.localPosition -= appliedOffset;
			appliedOffset = Vector3.zero;
			running = false;
		}
	}

	void Update() {
		if (!running) {
			return;
		}

		timer += Time.deltaTime;
		if (duration >= 0 && timer >= duration) {
			reset();
			Destroy(this);
			return;
		}

		Vector3 offset = new Vector3(
			amplitudeX * Mathf.Sin(timer * frequencyX * Mathf.PI * 2),
			amplitudeY * Mathf.Sin(timer * frequencyY * Mathf.PI * 2),
			0);
		transform.localPosition += offset - appliedOffset;
		appliedOffset = offset;
	}
}

using UnityEngine;

/// <summary>
/// Jolts the object to random offsets around where it is, dying away over the duration, then puts
/// it back, calls back and removes itself. The offset is added on top of other movement, so a
/// camera can still pan while it shakes, and several shakes can overlap.
/// </summary>
public class ShakeEffect : MonoBehaviour {

	float duration;
	VoidDelegate onEnd;
	float amplitudeX;
	float amplitudeY;
	float tilt;
	float strength;

	float timer;
	bool running;
	Vector3 appliedOffset;
	float appliedTilt;

	/// <summary>
	/// Shakes for duration seconds by up to amplitudeX and amplitudeY (world units) and up to tilt
	/// degrees about z, all scaled by (1 + strength) at the start and falling to nothing at the
	/// end. onEnd, when given, gets this object once the shake is over.
	/// </summary>
	public void begin(float duration, VoidDelegate onEnd, float amplitudeX, float amplitudeY, float tilt, float strength) {
		this.duration = Mathf.Max(duration, 0.0001f);
		this.onEnd = onEnd;
		this.amplitudeX = amplitudeX;
		this.amplitudeY = amplitudeY;
		this.tilt = tilt;
		this.strength = strength;

		timer = 0;
		appliedOffset = Vector3.zero;
		appliedTilt = 0;
		running = true;
	}

	/// <summary>
	/// Takes the current offset off the object and stops the shake, without calling back.
	/// </summary>
	public void reset() {
		if (running) {
			apply(Vector3.zero, 0);
			running = false;
		}
	}

	void Update() {
		if (!running) {
			return;
		}

		timer += Time.deltaTime;
		if (timer >= duration) {
			reset();
			if (onEnd != null) {
				onEnd(gameObject);
			}
			Destroy(this);
			return;
		}

		float scale = (1 + strength) * (1 - timer / duration);
		Vector3 offset = new Vector3(Random.Range(-amplitudeX, amplitudeX), Random.Range(-amplitudeY, amplitudeY), 0) * scale;
		apply(offset, Random.Range(-tilt, tilt) * scale);
	}

	void apply(Vector3 offset, float angle) {
		transform.localPosition += offset - appliedOffset;
		if (angle != appliedTilt) {
			transform.Rotate(new Vector3(0, 0, angle - appliedTilt));
		}
		appliedOffset = offset;
		appliedTilt = angle;
	}
}

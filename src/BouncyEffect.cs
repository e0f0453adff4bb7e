using UnityEngine;

/// <summary>
/// Wobbles the object's scale, squashing on one axis while stretching on the other, dying away
/// over the duration; then restores the scale and removes itself, so callers can wait for the
/// component to go.
/// </summary>
public class BouncyEffect : MonoBehaviour {

	float duration;
	float cyclesX;
	float cyclesY;
	float amplitudeX;
	float amplitudeY;

	float timer;
	Vector3 originScale;
	bool running;

	/// <summary>
	/// cyclesX and cyclesY are swings over the whole duration; amplitudeX and amplitudeY are the
	/// first swing's size in scale units, opposite signs giving a squash. With the defaults a dialog
	/// widens by up to 0.05 while it flattens by up to 0.1, one and a half times, in 0.4 seconds.
	/// </summary>
	public void begin(float duration = 0.4f, float cyclesX = 1.5f, float cyclesY = 1.5f, float amplitudeX = 0.05f, float amplitudeY = -0.1f) {
		// A bounce still running on this object is ended first, so this one starts from the rest
		// scale.
		foreach (BouncyEffect other in GetComponents<BouncyEffect>()) {
			if (other != this && other.running) {
				other.reset();
				Destroy(other);
			}
		}

		this.duration = Mathf.Max(duration, 0.0001f);
		this.cyclesX = cyclesX;
		this.cyclesY = cyclesY;
		this.amplitudeX = amplitudeX;
		this.amplitudeY = amplitudeY;

		timer = 0;
		originScale = transform.localScale;
		running = true;
	}

	/// <summary>
	/// Puts the scale back as it was at begin and stops the wobble.
	/// </summary>
	public void reset() {
		if (running) {
			transform.localScale = originScale;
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
			Destroy(this);
			return;
		}

		float t = timer / duration;
		float fade = 1 - t;
		float x = amplitudeX * Mathf.Sin(t * cyclesX * Mathf.PI * 2) * fade;
		float y = amplitudeY * Mathf.Sin(t * cyclesY * Mathf.PI * 2) * fade;
		transform.localScale = originScale + new Vector3(x, y, 0);
	}
}

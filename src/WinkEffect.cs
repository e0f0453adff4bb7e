using UnityEngine;

/// <summary>
/// Blinks the object's sprites (its own and its children's) a number of times, then calls back
/// and removes itself.
/// </summary>
public class WinkEffect : MonoBehaviour {

	float duration;
	int times;
	float depth;
	bool hideAtEnd;
	VoidDelegate onEnd;

	float timer;
	bool running;
	SpriteRenderer[] renderers;
	float[] alphas;

	/// <summary>
	/// Blinks times times in duration seconds, each blink taking depth (0 to 1) off every sprite's
	/// alpha at its deepest. With hideAtEnd the sprites are left transparent, else as they were;
	/// onEnd, when given, gets this object.
	/// </summary>
	public void begin(float duration, int times, float depth, bool hideAtEnd, VoidDelegate onEnd) {
		this.duration = Mathf.Max(duration, 0.0001f);
		this.times = Mathf.Max(times, 1);
		this.depth = Mathf.Clamp01(depth);
		this.hideAtEnd = hideAtEnd;
		this.onEnd = onEnd;

		renderers = GetComponentsInChildren<SpriteRenderer>(true);
		alphas = new float[renderers.Length];
		for (int i = 0; i < renderers.Length; ++i) {
			alphas[i] = renderers[i].color.a;
		}

		timer = 0;
		running = true;
	}

	void Update() {
		if (!running) {
			return;
		}

		timer += Time.deltaTime;
		if (timer >= duration) {
			running = false;
			setAlpha(hideAtEnd ? 0f : 1f);
			if (onEnd != null) {
				onEnd(gameObject);
			}
			Destroy(this);
			return;
		}

		// Each blink dims and brightens once: 1 at its start and end, 1 - depth half way.
		float phase = (timer / duration * times) % 1f;
		setAlpha(1f - depth * Mathf.Sin(phase * Mathf.PI));
	}

	/// <summary>
	/// factor times each sprite's alpha at begin.
	/// </summary>
	void setAlpha(float factor) {
		for (int i = 0; i < renderers.Length; ++i) {
			if (renderers[i] == null) continue;
			Color c = renderers[i].color;
			c.a = alphas[i] * factor;
			renderers[i].color = c;
		}
	}
}

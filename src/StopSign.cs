/*
 * Animates a stop sign that pops up from below and drops back down, and shows a localized hint
 * only while the sign is fully up. The two public starters are gated on exact rest positions, and
 * each coroutine snaps to its end position, so the next call's check matches. The coroutines are
 * started by name so that the named StopCoroutine calls can cancel them.
 */
using UnityEngine;
using System.Collections;

public class StopSign : MonoBehaviour
{
	const float top = -0.04f;
	const float down = -0.9f;
	const float popupSpeed = 3.6f;
	const float popDelay = 1.10f;
	const float dropdownSpeed = 3.0f;
	const float bouncyTime = 0.1f;

	Transform stopSign;

	TextMeshEx text;

	public void initialize()
	{
		stopSign = transform.Find("stopsign");
		text = transform.Find("hint").GetComponent<TextMeshEx>();
		text.setText(DatabaseManager.getRuntime().localeString(new object[]{"dialogs", "stopSign", "hint"}));
		text.GetComponent<Renderer>().enabled = false;
	}

	public void startPopup()
	{
		// Starts only from fully down; compares local y against a local-position constant with
		// exact equality.
		if (stopSign.localPosition.y != down) {
			return;
		}
		StopCoroutine("popup");
		StopCoroutine("dropdown");
		StartCoroutine("popup");
	}

	IEnumerator popup()
	{
		stopSign.localPosition = Vector3.up * down;

		// The sign waits popDelay seconds, then rises at 3.6 units per second until y reaches 0.
		yield return new WaitForSeconds(popDelay);
		while (stopSign.localPosition.y < 0)
		{
			stopSign.localPosition += Vector3.up * popupSpeed * Time.deltaTime;
			yield return null;
		}

		stopSign.localPosition = Vector3.zero;
		float bouncyTimer = 0;
		while (bouncyTimer < bouncyTime)
		{
			bouncyTimer += Time.deltaTime;
			float ratio = bouncyTimer / bouncyTime;
			// The settle wobble starts at top when ratio is 0 and ends near −0.068 when ratio is
			// 1, because cos(0.75π) ≈ −0.707; the line after the loop then snaps the sign back to
			// top.
			stopSign.localPosition = Vector3.up * (top + (Mathf.Cos(ratio * 0.75f * Mathf.PI) * (0.04f) * ratio));
			yield return null;
		}
		stopSign.localPosition = Vector3.up * top;

		yield return new WaitForSeconds(0.5f);
		text.GetComponent<Renderer>().enabled = true;
	}

	public void startDropdown()
	{
		if (stopSign.localPosition.y != top) {
			return;
		}
		// The hint is hidden before the drop so it never shows on a moving sign.
		text.GetComponent<Renderer>().enabled = false;
		StopCoroutine("popup");
		StopCoroutine("dropdown");
		StartCoroutine("dropdown");
	}

	IEnumerator dropdown()
	{
		stopSign.localPosition = Vector3.up * top;

		while (stopSign.localPosition.y > down)
		{
			stopSign.localPosition += Vector3.down * dropdownSpeed * Time.deltaTime;
			yield return null;
		}

		// Snapping exactly to down is what lets a later startPopup pass its equality check.
		stopSign.localPosition = Vector3.up * down;
	}
}

/*
 * Runs a drag-and-drop step inside the HOC construction scene: the player drags a material sprite
 * from a start area into an end area. Dragging is allowed only after the panel's popup animation
 * has finished. A drop inside the end area plays a coin effect, resets the panel with the next
 * material and unpauses the construction animator. A drop outside slides the dragger back to its
 * origin. The next button also unpauses that animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HOCbuildingPanel : MonoBehaviour
{
	#region CachedComponents
	private DatabaseManager dbManager;
	public HOCconstruction hocConstruction;

	public TextMeshEx speakerTag;
	public TextMeshEx line;
	public CutsceneNextButton nxtBtn;

	public Animator dragPanel;
	public Transform pivot;
	public TextMeshEx hint;

	public BoxCollider2D dragStartArea;
	public BoxCollider2D dragEndArea;

	public Transform dragger;
	public SpriteRenderer draggerSprite;
	public Transform dragGesture;

	public SpriteRenderer glow;

	private bool showGesture = false;
	private bool isDraging = false;
	private bool isReady = false;
	private int cnt = 0;

	public Sprite[] materials;
	#endregion

	#region Public general methods
	public void initialize() {
		dbManager = DatabaseManager.getRuntime();

		speakerTag.setText(dbManager.localeString("NPC", "name", "color", "Keen"));

		nxtBtn.initialize();
		nxtBtn.show();

		hint.setText(dbManager.localeString("dialogs", "hoc", "construction", "build"));

		var btnEvtLsnr = nxtBtn.GetComponent<UIEventListener>();

		btnEvtLsnr.OnTapDelegateList += hocConstruction.unpauseAnimator;
		btnEvtLsnr.OnPressEndDelegateList += hocConstruction.unpauseAnimator;

		var dragEvtLsnr = dragStartArea.GetComponent<UIEventListener>();
		dragEvtLsnr.OnDragStartDelegateList += startDraging;

		reset();
	}

	void reset() {
		dragger.localPosition = Vector3.zero;
		// Materials cycle with each reset; with three sprites the dragger shows 0, 1, 2, 0 and so
		// on.
		draggerSprite.sprite = materials[cnt % materials.Length];
		if (dragPanel.gameObject.activeSelf) {
			dragPanel.Play("HOCpanelPopup", 0, 0.0f);
		}
		// The glow coroutines are started by name so that StopCoroutine with the same string can
		// stop them. A reset fades the glow out.
		StopCoroutine("startGlow");
		StartCoroutine("endGlow");
		// The gesture hint is enabled for the first two resets only, while cnt is still 0 or 1.
		showGesture = cnt < 2;
		cnt ++;
	}
	#endregion

	void Update()
	{
		if (dragPanel.gameObject.activeSelf) {
			var curAnimatorStat = dragPanel.GetCurrentAnimatorStateInfo(0);
			// The panel is ready only once the popup clip has played to its end.
			isReady = curAnimatorStat.normalizedTime >= 1.0f;
		} else {
			isReady = false;
		}
		if (!isReady) return;

		if (isDraging) {
			// The dragger follows the pointer every frame and keeps its own z.
			dragger.position = CameraControl.convertMousePositionToWorld(Input.mousePosition, dragger.position.z);

			bool dragInside = dragEndArea.OverlapPoint(new Vector2(dragger.position.x, dragger.position.y));
			if (dragInside) {
				StopCoroutine("endGlow");
				StartCoroutine("startGlow");
			} else {
				StopCoroutine("startGlow");
				StartCoroutine("endGlow");
			}

			// Release is detected by polling the mouse button, and the drop is judged by this
			// frame's overlap test.
			if (!Input.GetMouseButton(0)) {
				endDragging(dragInside);
			}

			dragGesture.gameObject.SetActive(false);
		} else {
			dragGesture.gameObject.SetActive(showGesture && isReady);
		}
	}

	public void startDraging(GameObject go, Vector2 delta) {
		if (isReady) {
			// Cancels any slide-back that is still running so it does not fight the new drag.
			StopCoroutine("startGoBack");
			isDraging = true;
		}
	}

	void endDragging(bool insert) {
		if (insert) {
			var coinEffect = Instantiate(Resources.Load<Transform>("Animations/Gachapon/CoinInsertEffect"), dragger.position, Quaternion.identity) as Transform;
			Destroy(coinEffect.gameObject, 3.5f);
			dragGesture.gameObject.SetActive(false);
			reset();
			hocConstruction.unpauseAnimator(null);
		} else {
			StartCoroutine("startGoBack");
		}
		isDraging = false;
	}

	IEnumerator startGlow() {
		float alpha = glow.color.a;
		// Alpha rises at 3 per second and is capped at 0.5, so a fade from 0 takes about 0.17
		// seconds. endGlow lowers it the same way down to 0.
		while(glow.color.a < 0.5f) {
			alpha += 3.0f * Time.deltaTime;
			if (alpha > 0.5f) alpha = 0.5f;
			glow.color = new Color(1.0f, 1.0f, 1.0f, alpha);
			yield return null;
		}
	}

	IEnumerator endGlow() {
		float alpha = glow.color.a;
		while(glow.color.a > 0.0f) {
			alpha -= 3.0f * Time.deltaTime;
			if (alpha < 0.0f) alpha = 0.0f;
			glow.color = new Color(1.0f, 1.0f, 1.0f, alpha);
			yield return null;
		}
	}

	IEnumerator startGoBack() {
		yield return StartCoroutine(AnimationManager.smoothMove(dragger, Vector3.zero, Vector3.one, 0.3f, 0.8f));
	}
}

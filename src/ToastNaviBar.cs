/*
 * Queue of toast messages shown one at a time in a box sized to the text. Each message holds for
 * four seconds and then fades out. Text arrives through addMessage or the people live-in and leave
 * builders, which wrap names in color tags. Update takes the next message only while show is in
 * effect, no window is open and no box is visible. During the fade, the color tags gain an alpha
 * suffix so tagged text fades along with the rest.
 */
using UnityEngine;
using System.Collections.Generic;


public class ToastNaviBar : MonoBehaviour {
	public SpriteRenderer msgbox;
	public TextMeshEx message;

	private const float msgDisplayTime = 4f;

	private List<string> messageQueue = new List<string>();

	private bool isShowing;

	private float msgboxTimer;
	private string currentMessage;

	public void initialize() {
		resetMsgbox();
		msgbox.enabled = false;
		message.renderer.enabled = false;

		hide();
	}

	public void addMessage(string message) {
		// Messages are queued even while the bar is hidden, and they appear after show is called.
		messageQueue.Add(message);
	}

	public void addPeopleLiveInMessage(People liveInPeople, HouseDynamicInfoObject liveInhouse) {
		DatabaseManager dbManager = DatabaseManager.getRuntime();

		string houseName = string.Empty;
		// Towers and walls get their tribe name plus a position id in parentheses. The listed
		// buildings use their own dialog title, and any other type leaves the name empty.
		switch ((HouseType)liveInhouse.type) {
			case HouseType.voodooTower:
			case HouseType.arrowTower:
			case HouseType.eggTower:
			case HouseType.wall:
				houseName = dbManager.localeString("dialogs", "tribe", ((HouseType)liveInhouse.type).ToString());
				houseName += "(" + liveInhouse.positionID + ")";
				break;
			case HouseType.barrack:
			case HouseType.farmhouse:
			case HouseType.gatheringCamp:
			case HouseType.apiary:
      case HouseType.HealingShrine:
				houseName = dbManager.localeString("dialogs", ((HouseType)liveInhouse.type).ToString(), "title");
				break;
		}

		string msg = string.Format(dbManager.localeString("dialogs", "people", "liveIn"), 
			"<color=#9fffee>" + dbManager.localeString("profession", liveInPeople.profession, "name") + "</color>",
			"<color=#ffc71d>" + liveInPeople.nickname + "</color>",
			"<color=#9fffee>" + houseName + "</color>");

		addMessage(msg);
	}

	public void addPeopleLeaveMessage(People leavingPeople) {
		DatabaseManager dbManager = DatabaseManager.getRuntime();

		string msg = string.Format(dbManager.localeString("dialogs", "people", "leave"), 
			"<color=#9fffee>" + dbManager.localeString("profession", leavingPeople.profession, "name") + "</color>",
			"<color=#ffc71d>" + leavingPeople.nickname + "</color>");

		addMessage(msg);
	}

	void Update() {
		if (!isShowing || WindowManager.getRuntime().isShowing())
			return;

		// A new message starts only once the previous box has been disabled, which happens after
		// it has fully faded.
		if (messageQueue.Count > 0 && !msgbox.enabled) {
			currentMessage = messageQueue[0];
			messageQueue.RemoveAt(0);

			resetMsgbox(currentMessage);
			msgbox.enabled = true;
			message.renderer.enabled = true;
		}

		if (!msgbox.enabled)
			return;

		// The hold phase counts the timer down. After it, the box alpha falls 0.5 per second from
		// 0.5 and the text alpha 1 per second from 1, so both vanish after one second.
		if (msgboxTimer > 0) {
			msgboxTimer -= Time.deltaTime;
		} else if (msgbox.color.a > 0) {
			Color msgboxColor = msgbox.color;
			msgboxColor.a = Mathf.Clamp01(msgboxColor.a - Time.deltaTime * 0.5f);
			msgbox.color = msgboxColor;
			Color msgColor = message.color;
			msgColor.a = Mathf.Clamp01(msgColor.a - Time.deltaTime);
			message.color = msgColor;
			// currentMessage always holds the untouched text, so each frame adds the alpha suffix
			// once instead of stacking it.
			message.setText(changeTagAlpha(currentMessage, msgColor.a));
		} else {
			// Disabling the box frees the slot for the next queued message.
			msgbox.enabled = false;
			message.renderer.enabled = false;
		}
	}

	private void resetMsgbox(string str = "") {
		message.setText(str);
		Color msgColor = message.color;
		msgColor.a = 1;
		message.color = msgColor;

		// Box width is the text width plus 0.3 padding. The box is shifted left by half that width
		// minus 0.04, so it extends to the left of the anchor.
		float width = message.GetComponent<Renderer>().bounds.size.x + 0.3f;
		msgbox.transform.localScale = new Vector3(width / 3.84f, 0.9f, 1f);
		msgbox.transform.localPosition = new Vector3(-(width / 2f - 0.04f), 0, 0);
		msgbox.color = new Color(0, 0, 0, 0.5f);
		msgboxTimer = msgDisplayTime;
	}

	private string changeTagAlpha(string text, float alpha) {
		// Converts alpha to hex; for example, 0.5 gives 127, which is "7F". Values below 17 become
		// "00", so the suffix is always two digits.
		int a = (int)(alpha * 255);
		string strAlpha;
		if (a < 17)
			strAlpha = "00";
		else
			strAlpha = string.Format("{0:X}", a);

		return changeTagAlpha(text, 0, strAlpha);
	}

	private string changeTagAlpha(string text, int start, string alpha) {
		// Recursively takes the seven characters after each "<color=" (the # and six digits),
		// appends the alpha, and resumes after that tag's closing >. This way every tag in the
		// text receives the suffix.
		int colorIndex = text.IndexOf("<color=", start);
		if (colorIndex != -1) {
			int colorValueIndex = colorIndex + 7;
			string color = text.Substring(colorValueIndex, 7);
			string start1 = text.Substring(0, colorValueIndex);
			int endColorIndex = text.IndexOf(">", colorIndex);
			string end = text.Substring(endColorIndex);

			return changeTagAlpha(start1 + color + alpha + end, endColorIndex + 1, alpha);
		}

		return text;
	}

	public void show() {
		isShowing = true;
	}

	/// <summary>
	/// Clears and hides the current box but leaves the queue as it is, so pending messages remain.
	/// </summary>
	public void hide() {
		isShowing = false;
		resetMsgbox();
		msgbox.enabled = false;
		message.renderer.enabled = false;
	}
}

/*
 * Runs the chat window as one coroutine. open starts chatFlowControl unless one is already
 * running, which the flowControlInAction flag guards. The button listeners set up in initialize
 * only turn on the exit and send triggers or change the channel. The loop polls these each frame,
 * redraws the chosen channel's log, sends non-empty input and stops on exit. initialize must run
 * before open, because it fills the managers and the collider the loop uses.
 */
using UnityEngine;
using System.Collections;
using CoroutineUtility;

/// <summary>
/// Owns the chat window: shows the log of the chosen channel (0 general, 1 country, 2 guild) as
/// it grows, and sends what the player types to that channel, until the window is closed.
/// </summary>
public class ChatDialogs : DialogEntries
{
	public enum ChatDialogEntry
	{
		chat
	}

	// Set in the editor.
	public UIComponent chatPanel;
	public ChatScrollAdder chatScrollAdder;
	public UIButton[] channelBtns = new UIButton[0];
	public UIInputBox inputBox;
	public UIButton sendBtn;
	public UIButton closeBtn;

	private DatabaseManager dbManager;
	private WindowManager windowManager;
	private CameraControl cameraCtrl;
	public Collider2D collider2D { get; private set; }

	public Trigger exit = new Trigger();
	public Trigger send = new Trigger();
	private bool flowControlInAction;
	private int channel;

	public void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		windowManager = WindowManager.getRuntime();
		cameraCtrl = CameraControl.getRuntime();

		// A tap outside the window closes it.
		UIEventListener.setToFullScreen(GetComponent<BoxCollider2D>());
		collider2D = GetComponent<Collider2D>();
		// The full-screen collider is enabled only while the loop runs, so outside taps close the
		// window only when it is open.
		collider2D.enabled = false;
		UIEventListener listener = GetComponent<UIEventListener>();
		listener.OnTapDelegateList += exit.turnOn;
		listener.OnPressEndDelegateList += exit.turnOn;

		if (closeBtn != null) {
			listener = closeBtn.GetComponent<UIEventListener>();
			listener.OnTapDelegateList += exit.turnOn;
			listener.OnPressEndDelegateList += exit.turnOn;
		}
		if (sendBtn != null) {
			listener = sendBtn.GetComponent<UIEventListener>();
			listener.OnTapDelegateList += send.turnOn;
			listener.OnPressEndDelegateList += send.turnOn;
		}
		foreach (UIButton btn in channelBtns) {
			listener = btn.GetComponent<UIEventListener>();
			listener.OnTapDelegateList += selectChannel;
			listener.OnPressEndDelegateList += selectChannel;
		}

		chatScrollAdder.initializingAdder();
		chatPanel.hide();
	}

	public override void open(params object[] param)
	{
		if (flowControlInAction)
			return;
		StartCoroutine(chatFlowControl());
	}

	/// <summary>
	/// A channel button's id is the channel it shows.
	/// </summary>
	public void selectChannel(GameObject go)
	{
		// An id out of range is clamped, so an id of 5 shows channel 2. Only the chosen channel's
		// button is disabled.
		channel = Mathf.Clamp(go.GetComponent<UIButton>().id, 0, 2);
		for (int i = 0; i < channelBtns.Length; i++) {
			channelBtns[i].enabled = channelBtns[i].id != channel;
		}
		chatScrollAdder.isBottom = true;
	}

	IEnumerator chatFlowControl()
	{
		flowControlInAction = true;
		// Resetting here keeps a tap left over from an earlier opening from closing or sending at
		// once.
		exit.reset();
		send.reset();
		collider2D.enabled = true;
		cameraCtrl.showFilter(-5f);
		windowManager.hideNaviBars();

		chatPanel.show();
		if (windowManager.animationTrigger.isOn()) {
			chatPanel.gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
		}
		chatScrollAdder.isBottom = true;

		ChatRoom chatRoom = dbManager.chatRoom;
		while (true) {
			// The log is redrawn every frame, so lines that arrive while the window is open appear
			// with no event.
			chatScrollAdder.setText(chatRoom.chatLog[channel].ToString());

			if (send.isOn() && inputBox != null && !string.IsNullOrEmpty(inputBox.content)) {
				chatRoom.sendMessage(new int[] { channel }, inputBox.content);
				inputBox.content = string.Empty;
				chatScrollAdder.isBottom = true;
			}
			if (exit.isOn())
				break;
			yield return null;
		}

		chatPanel.hide();
		// The flag is cleared before the dialogs are restored, so a later open can start a fresh
		// loop.
		flowControlInAction = false;
		collider2D.enabled = false;
		cameraCtrl.hideFilter();
		windowManager.clearStack();
		if (windowManager.isShowing())
			windowManager.openLastDialog();
		else
			windowManager.showNaviBars();
	}
}

/*
 * Runs the mailbox dialog shell around the inbox page. initialize sets localized labels and routes
 * the exit, back, friend list and illustration buttons to HouseDialogs triggers. open decides
 * whether the NPC is present from the post office state and the first-visit tutorial, and show
 * applies that choice. Tapping the NPC shows a gossip line in a speech bubble that Update hides on
 * a countdown, and readGMmessage records which mail to read before triggering the reader.
 */
using UnityEngine;
using System;
using DG.DeExtensions;

public class MailboxDialog : UIDialog {
	#region Member fields
	private DatabaseManager dbManager = null;
	private HouseDialogs houseDialogs;

	[Header("---- Components -----------------------------------")]
	public UIButton massiveOptBtn = null;
	public UIButton friendBtn = null;
	public InboxPage inboxPage = null;    
	public TextMeshEx billboardHint;

	[Header("---- NPC speech bubble ----------------------------")]
	public Transform npc;

	public UIIcon npcSpeechBubble;
	public TextMeshEx npcSpeechContext;

	public UIIcon workingSign;

    /// <summary>
    /// Set by open before show, which reads it to decide between showing the NPC and showing the
    /// working sign.
    /// </summary>
    private PostOffice.States npcState;

	/// <summary>
	/// Advanced by 1 or 2 per tap to pick the gossip line.
	/// </summary>
	private int counter = 0;

	[Header("---- Activated Child ------------------------------")]
	public int mailID = 0;
	#endregion

	#region Initialize methods
	public override void initialize() {
        this.dbManager = DatabaseManager.getRuntime();
        this.houseDialogs = this.transform.parent.GetComponent<HouseDialogs>();
        //	General init
        this.dbManager.GetComponent<NPCatlasManager>().applyCutoffSkin("John", this.npc.GetComponent<SkeletonAnimation>());
		this.inboxPage.initialize();
		this.transform.Find("Name").GetComponent<TextMeshEx>().setText(this.dbManager.localeString("dialogs", "mail", "name"));
		this.transform.Find("Title").GetComponent<TextMeshEx>().setText(this.dbManager.localeString("dialogs", "mail", "inbox"));
		this.massiveOptBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(this.dbManager.localeString("dialogs", "mail", "receiveAll"));
		this.friendBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(this.dbManager.localeString("dialogs", "mainMenu", "friendList"));
		this.transform.Find("Illustration/Label").GetComponent<TextMeshEx>().setText(this.dbManager.localeString("dialogs", "illustration"));
		this.billboardHint.setText(this.dbManager.localeString("dialogs", "mail", "working"));
        //	UI Event listener
        UIEventListener listener = this.transform.Find("ButtonCancel").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += this.houseDialogs.exit.turnOn;
        listener.OnPressEndDelegateList += this.houseDialogs.exit.turnOn;
		listener = this.transform.Find("ButtonBack").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += this.houseDialogs.back.turnOn;
        listener.OnPressEndDelegateList += this.houseDialogs.back.turnOn;
		listener = this.npc.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += this.npcTapped;
        listener.OnPressEndDelegateList += this.npcTapped;
		listener = this.massiveOptBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += this.onPressMassiveOptBtn;
        listener.OnPressEndDelegateList += this.onPressMassiveOptBtn;
		listener = this.friendBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += this.houseDialogs.goToFriend.turnOn;
        listener.OnPressEndDelegateList += this.houseDialogs.goToFriend.turnOn;
		listener = this.transform.Find("Illustration").GetComponent<UIEventListener>();
		listener.OnTapDelegateList += this.houseDialogs.illustrate.turnOn;
        listener.OnPressEndDelegateList += this.houseDialogs.illustrate.turnOn;

        this.hide();
    }

	/// <summary>
	/// Seconds left before the speech bubble hides; -1 means no countdown is running.
	/// </summary>
	private float timer = -1f;
	private void Update() {
        // The countdown pauses while the dialog is hidden, because this returns early.
        if (this.isHiding()) {
            return;
        }

		if (this.timer > 0f) {
			this.timer -= Time.deltaTime;
			if (this.timer <= 0f) {
				this.npcSpeechBubble.hide();
			}
		}
    }

	public void npcSpeaks(string text, float timer = 2.5f) {
		// Null or empty text hides the bubble at once and leaves the timer unchanged.
		if (string.IsNullOrEmpty(text)) {
			this.npcSpeechBubble.hide();
		} else {
			this.npcSpeechContext.setText(text);
			this.npcSpeechBubble.show();
			this.timer = timer;
		}
	}

    public void open(bool animated) {
		PostOffice po = GameObject.Find("Managers").GetComponent<HouseManager>().postoffice;
		// A missing post office counts as inside the village.
		if (po == null || po.state == PostOffice.States.insideVillage) {
			this.npcState = PostOffice.States.insideVillage;
		} else {
			this.npcState = PostOffice.States.outsideVillage;
		}

		// On the first open after the tutorial is finished, the illustration dialog opens, the
		// seen flag is saved to member data, and the NPC is forced present.
		if (!this.dbManager.mailboxTutorialShow && this.dbManager.missionCenter.isTutorialFinished()) {
			this.houseDialogs.illustrate.turnOn();
			this.dbManager.mailboxTutorialShow = true;
            this.dbManager.updateMemberData();
			this.npcState = PostOffice.States.insideVillage;
		}

        this.show();

        if (animated) {
            gameObject.AddComponent<BouncyEffect>().begin(0.4f);
			SFXspeaker.play(this.gameObject, "SE_Fuse", 0.5f);
        }
    }

	public void npcTapped(GameObject go) {
		// Random.Range with int arguments excludes the upper bound, so each tap adds 1 or 2.
		this.counter += UnityEngine.Random.Range(1, 3);

		string[] s = this.dbManager.getGossipingGroup("AIhint(MailboxDialog)", this.counter);
		this.npcSpeaks(s[0]);
	}

	public void close() {
		this.hide();
	}

	public override void show() {
		// Outside the village, both the NPC's renderer and its collider are off, so it can be
		// neither seen nor tapped.
		if (this.npcState == PostOffice.States.insideVillage) {
			this.npc.GetComponent<Renderer>().enabled = true;
			this.npc.GetComponent<BoxCollider2D>().enabled = true;
            this.workingSign.hide();
		} else {
			this.npc.GetComponent<Renderer>().enabled = false;
			this.npc.GetComponent<BoxCollider2D>().enabled = false;
			this.npcSpeechBubble.hide();
            this.workingSign.show();
		}

		base.show();
    }

	public override void hide() {
		this.npc.GetComponent<Renderer>().enabled = false;
		this.npc.GetComponent<BoxCollider2D>().enabled = false;
		this.npcSpeechBubble.hide();
        this.workingSign.hide();

		base.hide();
	}

	public void readGMmessage(int mailID) {
		// The id is stored in the public mailID field before the readMail trigger fires.
		this.mailID = mailID;
		this.houseDialogs.readMail.turnOn();
	}
	#endregion

	#region Functional methods
	public void onPressMassiveOptBtn(GameObject go) {
		this.inboxPage.onPressMassiveOpt();
    }
	#endregion
}

/*
 * Renders one inbox row for a single mail and runs the action its buttons trigger. initialize
 * caches the child components and wires both buttons once. setMail then stores the mail, looks up
 * its gift and type, and updateInfo lays the row out for that type. Confirm and cancel presses
 * dispatch on the stored type, mostly to coroutines that show the connecting splash, call
 * DatabaseManager, delete the mail from the shared Mailbox and ask the InboxPage to rebuild the
 * list. hide resets the optional widgets so a pooled row can be reused for another mail.
 */
using UnityEngine;
using System.Collections;
using System;

public class MailDisplay : UIIcon
{
	#region Member fields
	private DatabaseManager dbManager = null;

    private MailboxDialog mailboxDlg;
    private InboxPage inboxPage;

    private Mailbox mailbox;

	private SpriteRenderer senderIcon = null;
	private TextMeshEx senderName = null;
	private UILabel sendTimeLabel = null;
	private TextMeshEx title = null;

	private UIIcon giftIcon = null;

    private UIButton confirmBtn;
    private TextMeshEx confirmLabel = null;

    private UIButton cancelBtn;
    private TextMeshEx cancelLabel = null;

	private ItemDisplay itemDisplay = null;

	/// <summary>
	/// Cached from mail.type in setMail; both updateInfo and the button handlers switch on it, so a
	/// type with no case gets no layout change and no button action.
	/// </summary>
	private Mailbox.MailType type;
	private Mail mail;
	private Gift gift;
    #endregion

	#region Initialize
    /// <summary>
    /// Initializes the group areas.
    /// </summary>
    public void initialize(MailboxDialog mailboxDlg, Mailbox mailbox) {
        // Must run once before setMail, since every later method uses these cached references;
        // handlers are added with +=, so a second call would register each press handler twice.
        this.dbManager = DatabaseManager.getRuntime();
        this.mailboxDlg = mailboxDlg;
        this.inboxPage = mailboxDlg.inboxPage;
        this.mailbox = mailbox;
		this.senderIcon = transform.Find("SenderIcon").GetComponent<SpriteRenderer>();
		this.senderName = transform.Find("SenderName").GetComponent<TextMeshEx>();
        this.sendTimeLabel = transform.Find("SendTimeLabel").GetComponent<UILabel>();
        this.title = transform.Find("Title").GetComponent<TextMeshEx>();
        this.giftIcon = transform.Find("GiftIcon").GetComponent<UIIcon>();
		this.confirmBtn = transform.Find("Confirm").GetComponent<UIButton>();
		this.confirmLabel = transform.Find("Confirm/Label").GetComponent<TextMeshEx>();
		this.cancelBtn = transform.Find("Cancel").GetComponent<UIButton>();
		this.cancelLabel = transform.Find("Cancel/Label").GetComponent<TextMeshEx>();
        this.itemDisplay = transform.Find("ItemDisplay").GetComponent<ItemDisplay>();
        this.itemDisplay.initialize(false);

        UIEventListener listener = this.confirmBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += this.confirmBtnPressed;
        listener.OnPressEndDelegateList += this.confirmBtnPressed;
        listener = this.cancelBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += this.cancelBtnPressed;
        listener.OnPressEndDelegateList += this.cancelBtnPressed;

        // The row starts hidden, which also clears its optional widgets and the sender sprite.
        this.hide();
    }

	public void setMail(Mail mail) {
		this.mail = mail;
		// Matches the gift by messageID; gift stays null when none matches, and only the gmGift
		// layout reads it.
		this.gift = mailbox.gifts.Find(x => x.messageID == mail.id);
		this.type = (Mailbox.MailType)mail.type;

		updateInfo();
	}

	public void updateInfo() {
		// Nothing to lay out before setMail has run; show calls this too, so a row shown without a
		// mail keeps its previous content.
		if (this.mail == null) {
			return;
		}

		// createTime is milliseconds after DatabaseManager.Jan1st1970, converted to ticks: 1,500
		// ms becomes 15,000,000 ticks, which is 1.5 seconds past that base.
		DateTime sendTime = DatabaseManager.Jan1st1970 + new TimeSpan(this.mail.createTime * System.TimeSpan.TicksPerMillisecond);

		this.senderName.setText(this.mail.senderName);
		//	FB icon
		if (this.mail.senderIconURL.Contains("https://")) {
			// A URL is fetched asynchronously through socialHub and drawn at 0.35 scale; the
			// sprite is assigned in the callback whenever the fetch finishes.
			this.senderIcon.transform.localScale = new Vector3(0.35f, 0.35f, 1f);
			this.dbManager.socialHub.getFBimage(this.mail.senderIconURL, x => this.senderIcon.sprite = x);
		}
		else {
			this.senderIcon.transform.localScale = new Vector3(1f, 1f, 1f);
            // Otherwise the totem number is padded to three digits to build the resource path, so
            // totem 7 loads TotemTop_007; the scale is reset because rows are reused.
            this.senderIcon.sprite = Resources.Load<Sprite>("Totem/Textures/TotemTop_" + mail.senderTotem.ToString("000"));
        }

		// Month and day are padded to two digits, so month 3 and day 9 print as 03 and 09.
		this.sendTimeLabel.text = sendTime.Year + "/" + sendTime.Month.ToString("00") + "/" + sendTime.Day.ToString("00");

		// Types that show a cancel button move confirm to x 1.6 to make room, while single-button
		// types put it at 2.15. Each case sets every widget it uses, because hide only resets the
		// cancel button, gift icon and item display.
		switch (this.type) {
			case Mailbox.MailType.gmGift:
				{
					this.title.setText(this.mail.title);
					this.cancelBtn.hide();
					this.giftIcon.hide();

                    // Only the first gift item is shown; MailScrollAdder lists a gmGift mail only
                    // when a gift with at least one item exists for it.
                    this.itemDisplay.setItem(this.gift.item[0]);
                    this.itemDisplay.show();

					this.confirmBtn.transform.localPosition = new Vector3(2.15f, -0.12f, -0.1f);
					this.confirmLabel.setText(this.dbManager.localeString("dialogs", "mail", "view"));
				}
				break;
			case Mailbox.MailType.gmMessage:
				{
					this.title.setText(this.mail.title);
                    this.cancelBtn.hide();
                    this.giftIcon.show();
					this.itemDisplay.hide();

					this.confirmBtn.transform.localPosition = new Vector3(2.15f, -0.12f, -0.1f);
					this.confirmLabel.setText(this.dbManager.localeString("dialogs", "mail", "view"));
				}
				break;
            case Mailbox.MailType.pvpGiveup:
            case Mailbox.MailType.defenceReport:
                // These report types get no row; MailScrollAdder also filters them out of the
                // list.
                hide();
                break;
			case Mailbox.MailType.addFriend:
				{
					this.title.setText(this.dbManager.localeString("dialogs", "mail", "friendInvite"));
                    this.giftIcon.show();
                    this.itemDisplay.hide();

					if (this.cancelBtn.isHiding()) {
						this.cancelBtn.show();
					}
					this.confirmBtn.transform.localPosition = new Vector3(1.6f, -0.12f, -0.1f);
					this.cancelLabel.setText(this.dbManager.localeString("dialogs", "mail", "denied"));
					this.confirmLabel.setText(this.dbManager.localeString("dialogs", "mail", "accept"));
				}
				break;
			case Mailbox.MailType.requestClover:
				{
					this.title.setText(this.dbManager.localeString("dialogs", "mail", "giveMeClover"));
                    this.giftIcon.show();
                    this.itemDisplay.hide();
                    
					if (this.cancelBtn.isHiding()) {
						this.cancelBtn.show();
					}
					this.confirmBtn.transform.localPosition = new Vector3(1.6f, -0.12f, -0.1f);
					this.cancelLabel.setText(this.dbManager.localeString("dialogs", "mail", "notOK"));
					this.confirmLabel.setText(this.dbManager.localeString("dialogs", "mail", "OK"));
				}
				break;
			case Mailbox.MailType.giveClover:
                case Mailbox.MailType.returnClover: {
                    this.title.setText(this.dbManager.localeString("dialogs", "mail", "sendClover"));
                    this.cancelBtn.hide();
                    this.giftIcon.hide();

                    // Clover mails always display a single clover, whatever the mail itself holds.
                    ItemInfoObject item = new ItemInfoObject((int)DatabaseManager.ItemType.clover, 1, 1f);
                    this.itemDisplay.setItem(item);
                    this.itemDisplay.show();
                    
					this.confirmBtn.transform.localPosition = new Vector3(2.15f, -0.12f, -0.1f);
					this.confirmLabel.setText(this.dbManager.localeString("dialogs", "mail", "accept"));
				}
				break;
            case Mailbox.MailType.helpEvent: {
                    this.title.setText(this.dbManager.localeString("dialogs", "mail", "helpEventTitle"));
                    this.cancelBtn.hide();
                    this.giftIcon.hide();

                    // The amount shown comes from dbManager.friendFinishYourEventFriendPoint, not
                    // from the mail.
                    ItemInfoObject item = new ItemInfoObject((int)DatabaseManager.ItemType.friendlyPoint, this.dbManager.friendFinishYourEventFriendPoint, 1f);
                    this.itemDisplay.setItem(item);
                    this.itemDisplay.show();
                    
					this.confirmBtn.transform.localPosition = new Vector3(2.15f, -0.12f, -0.1f);
					this.confirmLabel.setText(this.dbManager.localeString("dialogs", "mail", "view"));
				}
				break;
		}
	}

    #endregion

	#region Functional methods
	
	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea) {
		this.cancelBtn.setCutoff(_cutoff, _cutoffArea);
        this.giftIcon.setCutoff(_cutoff, _cutoffArea);
        this.itemDisplay.setCutoff(_cutoff, _cutoffArea);

		base.setCutoff (_cutoff, _cutoffArea);
	}

	public override void show() {
		// Refreshes from the stored mail first, so a reused row never becomes visible with stale
		// content.
		this.updateInfo();

        base.show();
    }
    
	public override void hide() {
        //	reset fot reuse
		this.cancelBtn.hide();
		this.giftIcon.hide();
		this.itemDisplay.hide();

        base.hide();

		// Clearing the sprite keeps a reused row from showing the previous sender's icon until the
		// new one is loaded.
		this.senderIcon.sprite = null;
	}

    /// <summary>
    /// Wired to both tap and press-end. View-type mails open the reader through
    /// MailboxDialog.readGMmessage, actionable types start a coroutine, and any other type does
    /// nothing.
    /// </summary>
    public void confirmBtnPressed (GameObject go) {
		switch (this.type) {
			case Mailbox.MailType.gmGift:
			case Mailbox.MailType.gmMessage:
			case Mailbox.MailType.helpEvent:
				this.mailboxDlg.readGMmessage(this.mail.id);
				break;
			case Mailbox.MailType.addFriend:
				StartCoroutine(this.addFriendAnim());
				break;
			case Mailbox.MailType.requestClover:
				StartCoroutine(this.sendCloverAnim());
				break;
			case Mailbox.MailType.giveClover:
				StartCoroutine(this.getCloverAnim());
				break;
            case Mailbox.MailType.returnClover:
                StartCoroutine(this.getReturnedCloverAnim());
                break;
		}
    }

	/// <summary>
	/// Written by the agreeFriend callback in both friend coroutines, but only read in
	/// addFriendAnim, where true takes the accepted path.
	/// </summary>
	private bool upperLimitSituation;
	private IEnumerator addFriendAnim() {
		// The local friend limit is checked before any server call; when it is reached, the mail
		// is kept and only a notice is shown.
		if (this.dbManager.socialHub.gameFriendsNum >= this.dbManager.socialHub.gameFriendsUpperLimit) {
			StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "mail", "gotFriendLimit")));
			yield break;
		}

		SystemDialog.showConnectingSplash(0.1f);
		// mail.message is parsed with Convert.ToInt32 to get the id sent to agreeFriend.
		yield return StartCoroutine(this.dbManager.agreeFriend(Convert.ToInt32(this.mail.message), true,
			result => this.upperLimitSituation = result));
		SystemDialog.hideConnectingSplash();

		// On true, the friend list is reloaded, the new friend is announced, missions are updated,
		// and then the mail is removed and the inbox rebuilt.
		if (this.upperLimitSituation) {
			StartCoroutine(this.dbManager.readFriendList());
			StartCoroutine(SystemDialog.confirmDialog(string.Format(this.dbManager.localeString("dialogs", "mail", "friendAdded"), this.mail.senderName)));

			this.dbManager.missionCenter.updateMissionProgress();

			this.mailbox.deleteMail(this.mail.id);
			this.inboxPage.updateInfo();
		}
		else {
			// Otherwise the mail is kept; this waits until the notice, run on dbManager, is
			// dismissed before refreshing the inbox.
			yield return this.dbManager.StartCoroutine(
				SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "mail", "inviterGotFriendLimit")));

			this.inboxPage.updateInfo();
		}
	}

	private IEnumerator sendCloverAnim() {		
		// The request is answered by sending one clover to the sender's show id.
		long[] friendID = {this.mail.senderShowID};
		SystemDialog.showConnectingSplash(0.1f);
        yield return StartCoroutine(this.dbManager.giveClover(friendID));
		this.mailbox.justSentSomething = true;
        
        SystemDialog.hideConnectingSplash();
        yield return StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "mail", "cloverSended")));

        this.mailbox.deleteMail(this.mail.id);
        this.inboxPage.updateInfo();
    }

	private IEnumerator getCloverAnim() {
		// Stays -1 if the dialog never reports a choice; only 1 (yes) counts as a payback.
		int result = -1;
		yield return StartCoroutine(SystemDialog.yesNoDialog(this.mail.senderName + this.dbManager.localeString("dialogs", "mail", "confirmPaybackClover"),
			r => result = r,
			this.dbManager.localeString("dialogs", "mail", "OK"), this.dbManager.localeString("dialogs", "mail", "notOK")));

		if (result == 1) {
			// The payback notice appears before convertClover is called.
			yield return StartCoroutine(SystemDialog.confirmDialog(this.dbManager.localeString("dialogs", "mail", "paybackCloverSended")));
		}

		SystemDialog.showConnectingSplash(0.1f);
		yield return StartCoroutine(this.dbManager.convertClover(new int[] {this.mail.id}, result == 1));
		SystemDialog.hideConnectingSplash();

		// The local clover count rises by one whichever answer was chosen.
		this.dbManager.tribeInfo.clover++;
		this.mailbox.deleteMail(this.mail.id);
		this.inboxPage.updateInfo();
	}

    private IEnumerator getReturnedCloverAnim()
    {
        SystemDialog.showConnectingSplash(0.1f);
        // A returned clover is converted without payback and then announced with the sender's
        // name.
        yield return StartCoroutine(this.dbManager.convertClover(new int[] { this.mail.id }, false));
        SystemDialog.hideConnectingSplash();

        yield return StartCoroutine(SystemDialog.confirmDialog(string.Format(this.dbManager.localeString("dialogs", "mail", "receiveClover"), this.mail.senderName)));
        this.dbManager.tribeInfo.clover++;
        this.mailbox.deleteMail(this.mail.id);
        this.inboxPage.updateInfo();
    }

    /// <summary>
    /// Only friend invites and clover requests show a cancel button; a refused clover request is
    /// just deleted locally, with no server call.
    /// </summary>
    public void cancelBtnPressed (GameObject go) {
		switch (this.type) {
			case Mailbox.MailType.addFriend:
				StartCoroutine(this.refuseFriendAnim());
				break;
			case Mailbox.MailType.requestClover:
				this.mailbox.deleteMail(this.mail.id);
				this.inboxPage.updateInfo();
				break;
		}
	}

	private IEnumerator refuseFriendAnim() {
		// Only a yes (1) declines the invite; any other result leaves the mail in place.
		int res = -1;
		yield return StartCoroutine(SystemDialog.yesNoDialog(this.dbManager.localeString("dialogs", "mail", "confirmDeleteInvite"),
			r => res = r));

		if (res == 1) {
			SystemDialog.showConnectingSplash(0.1f);
			// Passing false declines the invite; the callback result is not checked in this
			// coroutine.
			yield return StartCoroutine(this.dbManager.agreeFriend(Convert.ToInt32(this.mail.message), false,
				result => this.upperLimitSituation = result));
			SystemDialog.hideConnectingSplash();

			this.dbManager.missionCenter.updateMissionProgress();
			this.mailbox.deleteMail(this.mail.id);
			this.inboxPage.updateInfo();
		}
	}
	#endregion
}

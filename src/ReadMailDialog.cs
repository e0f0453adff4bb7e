/*
 * Shows one mailbox message and reports the player's choice to a coroutine caller. initialize
 * finds the child objects, wires the confirm and cancel buttons and hides the dialog. open then
 * looks up the mail and the gift with the same message ID, fills the fields through updateInfo,
 * and waits until a button handler replaces the -1 sentinel in result before passing it to the
 * callback. What each button means depends on the mail type, so the same button yields different
 * codes for gifts and messages.
 */
using UnityEngine;
using System.Collections;

public class ReadMailDialog : UIDialog {
	// Variables ---------------------------------------------------------------
	private DatabaseManager dbManager;

	private Mailbox mailbox;

	private ReadMailScrollAdder readMailScrollAdder;
	private TextMeshEx title;
	private TextMeshEx senderName;
	private UILabel sendTimeLabel;
	private TextMeshEx message;

	private UIButton confirmBtn;		private TextMeshEx confirmLabel;
	private UIButton cancelBtn;			private TextMeshEx cancelLabel;
	
	private int result;
	
	private Mail mail;
	private Gift gift;

	// Function ----------------------------------------------------------------
	#region Initialize
	public override void initialize() {
		dbManager = DatabaseManager.getRuntime();
		
		mailbox = dbManager.mailbox;

		readMailScrollAdder = transform.Find("ScrollField").GetComponent<ReadMailScrollAdder>();
		readMailScrollAdder.initializingAdder();
		
		title		= transform.Find ("Title")		.GetComponent<TextMeshEx>();
		senderName	= transform.Find ("SenderName") .GetComponent<TextMeshEx>();
		sendTimeLabel = transform.Find ("SendTimeLabel").GetComponent<UILabel>();
		message		= transform.Find ("ScrollField/Content/Text").GetComponent<TextMeshEx>();

		confirmBtn	= transform.Find ("Confirm").GetComponent<UIButton>();
		confirmLabel= transform.Find ("Confirm/Label").GetComponent<TextMeshEx>();
		cancelBtn	= transform.Find ("Cancel").GetComponent<UIButton>();
		cancelLabel	= transform.Find ("Cancel/Label").GetComponent<TextMeshEx>();

		// Set button event.
		UIEventListener listener = confirmBtn.GetComponent<UIEventListener>();
		// Tap and press end both route to the same handler.
		listener.OnTapDelegateList += this.confirmBtnPressed;
		listener.OnPressEndDelegateList += this.confirmBtnPressed;
		
		listener = cancelBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += this.cancelBtnPressed;
		listener.OnPressEndDelegateList += this.cancelBtnPressed;
		
		hide ();
	}
	#endregion

	#region Work Cycle
	public IEnumerator open(int mailID, System.Action<int> res) {
		this.mail = mailbox.mails[mailID];
		// The gift is the one whose messageID equals mailID.
		this.gift = mailbox.gifts.Find (x => x.messageID == mailID);
		// -1 means no choice yet; the loop below polls until a button handler sets result.
		result = -1;
		
		updateInfo();

		show ();

		while (result == -1)
			yield return null;
		
		res(result);
	}

	public void updateInfo() {
		// createTime is read as milliseconds since the Unix epoch in UTC. TimeSpan ticks are 100
		// ns, so milliseconds × 10000 gives ticks, e.g. 86400000 becomes one day after 1970/01/01.
		System.DateTime time = new System.DateTime(1970,1,1,0,0,0,System.DateTimeKind.Utc) + new System.TimeSpan(mail.createTime * 10000);

		senderName.setText (mail.senderName);
		// Shows the date as year/MM/dd in UTC, not local time.
		sendTimeLabel.text = time.Year + "/" + time.Month.ToString("00") + "/" + time.Day.ToString ("00");
		
		switch ((Mailbox.MailType)(mail.type)) {
			case Mailbox.MailType.gmGift:
			{
				title.setText (mail.title);
				message.setText (mail.message);

				float height = message.renderer.bounds.size.y;
				// The scroll content receives the rendered text height together with the gift's
				// items.
				readMailScrollAdder.getGiftList(gift.item, height);

				cancelLabel.setText(dbManager.localeString(new object[] {"dialogs", "cancel"}));
				confirmLabel.setText(dbManager.localeString(new object[]{"dialogs", "readMail", "accept"}));
			}
			break;
			case Mailbox.MailType.gmMessage:
			{
				title.setText (mail.title);
				message.setText (mail.message);

				float height = message.renderer.bounds.size.y;
				// Plain messages pass an empty item list, and their cancel button means delete.
				readMailScrollAdder.getGiftList(new ItemInfoObject[0], height);

				cancelLabel.setText(dbManager.localeString(new object[] {"dialogs", "readMail", "delete"}));
				confirmLabel.setText(dbManager.localeString(new object[] {"dialogs", "confirm"}));
			}
			break;
			case Mailbox.MailType.helpEvent:
			{
				// For help events the message holds the event type number. Its enum name picks the
				// localized text key, and the sender name fills the text's placeholder.
				int tribalEventType = System.Convert.ToInt32(mail.message);

				// Set title & message.
				title.setText(dbManager.localeString(new object[] { "dialogs", "mail", "helpEventTitle" }));
				message.setText(string.Format(dbManager.localeString(new object[] { "dialogs", "mail", "helpEvent", ((SLGtribalManager.TribalEventType)tribalEventType).ToString() }), mail.senderName));

				float height = message.renderer.bounds.size.y;
				// The reward shown is a single item built from the friend point value.
				readMailScrollAdder.getGiftList(new ItemInfoObject[] { new ItemInfoObject(4, dbManager.friendFinishYourEventFriendPoint, 1f) }, height);

				cancelLabel.setText(dbManager.localeString(new object[] { "dialogs", "cancel" }));
				confirmLabel.setText(dbManager.localeString(new object[] { "dialogs", "readMail", "accept" }));
			}
			break;
		}
	}

	/// <summary>
	/// Result codes: gifts and help events give 1 for accept and 0 for cancel; messages give 0 for
	/// confirm and 2 for delete.
	/// </summary>
	public void confirmBtnPressed(GameObject go) {
		switch ((Mailbox.MailType)(mail.type)) {
			case Mailbox.MailType.gmGift:
			case Mailbox.MailType.helpEvent:
				result = 1;
				break;
			case Mailbox.MailType.gmMessage:
				result = 0;
				break;
		}
		// Hidden here, before open's loop sees the result on a later frame.
		hide ();
	}

	public void cancelBtnPressed(GameObject go) {
		switch ((Mailbox.MailType)(mail.type)) {
			case Mailbox.MailType.gmGift:
			case Mailbox.MailType.helpEvent:
				result = 0;
				break;
			case Mailbox.MailType.gmMessage:
				result = 2;
				break;
		}
		hide ();
	}
	#endregion
}

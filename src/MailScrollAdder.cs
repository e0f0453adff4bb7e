/*
 * Builds the inbox list. getMailList filters and sorts the mailbox, and updateInfo caps the count
 * at the mailbox limit, grows a pool of MailDisplay rows, assigns mails to the first rows and
 * hides the rest. It then sizes the scroll content and writes the shown/limit counter. Rows are
 * created on demand and never destroyed, only hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MailScrollAdder : UIScrollFieldAdder {
	#region Member fields
	private DatabaseManager dbManager = null;

	private Mailbox mailbox;
    private MailboxDialog mailboxDialog;
    private InboxPage inboxPage;

	public Transform mailDisplayPrefab;
	private List<Mail> mailList = new List<Mail>();
	private List<Transform> items = new List<Transform>();

	/// <summary>
	/// Read once at initialization from mailbox.mailsUpperLimit.
	/// </summary>
	private int mailLimit;
	private int showMailNum;
	#endregion

	#region Properties
	#endregion

	#region Initializing methods
	public void initializingAdder(MailboxDialog mailboxDialog, Mailbox mailbox) {
        this.dbManager = DatabaseManager.getRuntime();
		this.mailboxDialog = mailboxDialog;
		this.mailbox = mailbox;
        this.inboxPage = this.transform.parent.GetComponent<InboxPage>();
		this.mailLimit = this.dbManager.mailbox.mailsUpperLimit;

        base.initializingAdder();
    }
	#endregion

	#region Export methods
    //	未使用
	public override void updateScrollFieldElements() {
    }

	public override void updateInfo() {
		this.getMailList();

		// showMailNum is the smaller of the limit and the list size; a limit of 50 with 60 mails
		// shows 50.
		if (this.mailLimit < this.mailList.Count) {
			this.showMailNum = this.mailLimit;
		} else {
			this.showMailNum = this.mailList.Count;
		}

		if (this.items.Count < this.showMailNum) {
			// New rows are made in index order because each one is placed below the previous row.
			for (int i = this.items.Count; i < this.showMailNum; i++) {
				this.createNewElement(i);
			}
		}

		for (int i = 0; i < this.items.Count; i++) {
			if (i < this.showMailNum) {
				this.items[i].GetComponent<MailDisplay>().setMail(this.mailList[i]);
				this.showAnItem(this.items[i]);
			} else {
				this.hideAnItem(this.items[i]);
			}
		}

		this.content.width = this.scrollField.width;

        // Up to four rows fit the viewport. Beyond that, the height is padding plus each row's
        // height and margins, plus 0.5; with height 1, padding 0.1 and 0.1, margins 0.05 and 0.05,
        // and 6 rows, that gives 0.2 + 6 + 0.6 + 0.5 = 7.3.
        if (this.showMailNum <= 4) {
            this.content.height = this.scrollField.height;
        } else {
            this.content.height = this.padding.y + this.padding.w;
            this.content.height += this.items[0].GetComponent<UIComponent>().height * this.showMailNum;
            this.content.height += (this.margin.y + this.margin.w) * this.showMailNum;
            this.content.height += 0.5f;
        }

		// The count turns red once the filtered list reaches the limit.
		this.inboxPage.mailNum.text = 
			(this.mailList.Count >= this.mailLimit ? "<color=#bb0016ff>" + this.showMailNum.ToString() + "</color>" : this.showMailNum.ToString()) +
			"/" + this.mailLimit.ToString();
	}
	#endregion

	#region Functional methods
	private void getMailList () {
		this.mailList.Clear();
		foreach (var m in this.mailbox.mails.Values) {
			// Gift mails without a matching gift or items are skipped, and PvP give-up and defence
			// reports are never listed.
			if (m.type == (int)Mailbox.MailType.gmGift) {
				var g = this.mailbox.gifts.Find(x => x.messageID == m.id);
				if (g != null && g.item.Length > 0) {
                    this.mailList.Add(m);
                }
			}
            else if(m.type != (int)Mailbox.MailType.pvpGiveup && m.type != (int)Mailbox.MailType.defenceReport) {
                this.mailList.Add(m);
			}
        }

		// The negated comparison sorts newest first.
		this.mailList.Sort((x, y) => -x.createTime.CompareTo(y.createTime));

		if (this.mailList.Count > 0) {
			this.inboxPage.hint.setText(string.Empty);
		}
		else {
			this.inboxPage.hint.setText(this.dbManager.localeString("dialogs", "mail", "noMailRemind"));
        }
	}

    protected override void createNewElement(int i) {
		Transform mail = Instantiate(this.mailDisplayPrefab);
		mail.GetComponent<MailDisplay>().initialize(this.mailboxDialog, this.mailbox);
		this.items.Add(mail);
		this.content.addChild(mail.GetComponent<UIIcon>());

		Vector3 position = new Vector3(3.42f, 0f, -0.1f);
		float height = mail.GetComponent<UIComponent>().height;

		// The first row is centred half its height below the top padding and margin; each later
		// row sits one row height plus both margins below the previous one, so height 1 with
		// margins of 0.05 puts rows 1.1 apart. items[i - 1] must already exist, which the ordered
		// creation in updateInfo ensures.
		if (i == 0) {
			position.y = -(this.padding.y + this.margin.y + height / 2f);
		}
		else {
            position.y = this.items[i - 1].localPosition.y;
            position.y -= height + this.margin.w + this.margin.y;
		}

		mail.localPosition = position;
	}
	#endregion
}

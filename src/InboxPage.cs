/*
 * Drives the inbox page of the mailbox dialog. initialize caches the shared mailbox and database,
 * sets up the scroll list and hooks the refresh button; show resets the refresh cooldown and
 * redraws. Refresh fetches mail and then redraws. The batch action passes over the mail collection
 * three times: it settles clover gift and return mails, answers clover requests, and clears
 * help-event messages, deleting each handled group locally. initialize must run before show or any
 * handler, because they all use its cached references.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InboxPage : UIIcon
{
	DatabaseManager dbManager;
	Mailbox mailbox;
	MailboxDialog mailboxDialog;

	public UILabeledButton refreshBtn;
	public MailScrollAdder mailScrollAdder;
	
	/// <summary>
	/// Seconds the refresh button stays disabled after a press; Update counts refreshTimer down
	/// toward zero.
	/// </summary>
	const float refreshDelay = 10f;
	float refreshTimer;
	
	public TextMeshEx hint;
	public TextMeshEx mailNum;
	
	// init
	// --------------------------------------------------
	public void initialize(){
		dbManager = DatabaseManager.getRuntime();
		mailbox = dbManager.mailbox;
		mailboxDialog = transform.parent.GetComponent<MailboxDialog>();
		
		mailScrollAdder.initializingAdder(mailboxDialog, mailbox);
		
		//refresh button
		// i18n
		refreshBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "friendList", "refresh"));
		UIEventListener listener = refreshBtn.GetComponent<UIEventListener>();
		listener.OnTapDelegateList += onRefresh;
		listener.OnPressEndDelegateList += onRefresh;
	}
	
	void Update(){
		if (isHiding()==false){
			// The timer only advances while the page is visible. Once it reaches zero, the button
			// is re-enabled every frame, so a 10 second cooldown lasts about 600 frames at 60 fps.
			if (refreshTimer>0){
				refreshTimer-=Time.deltaTime;
			} else {
				refreshBtn.enabled = true;
			}
		}
	}
	
	// --------------------------------------------------
	public void updateInfo(){
		mailScrollAdder.updateInfo();
	}
	
	public override void show(){
		refreshTimer = 0f;
		mailbox.newMailArrives = false;
		updateInfo();
		base.show();
	}
	
	// Batch Operation
	public void onPressMassiveOpt(){
		StartCoroutine(reciveAllAnim());
	}
	
	IEnumerator reciveAllAnim(){
		//clover & payback
		List<int> ids = new List<int>();
		foreach(KeyValuePair<int, Mail> current in mailbox.mails){
			if (current.Value.type==(int)Mailbox.MailType.giveClover || current.Value.type==(int)Mailbox.MailType.returnClover){
				ids.Add(current.Value.id);
			}
		}
		if (ids.Count>0){
			SystemDialog.showConnectingSplash(0.1f);
			yield return StartCoroutine(DBCconvertCloverExt.convertClover(dbManager, ids.ToArray(),true));
			SystemDialog.hideConnectingSplash();
			yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "mail", "allCloverReceiveAndPayback"),""));
			// Clover is credited locally at one per settled mail, so 3 gift or return mails add 3.
			dbManager.tribeInfo.clover+=ids.Count;
			foreach (int id in ids){
				mailbox.deleteMail(id);	
			}
		}
		
		//give clover
		ids.Clear();
		List<long> tribalIds = new List<long>();
		foreach(KeyValuePair<int, Mail> current in mailbox.mails){
			if (current.Value.type==(int)Mailbox.MailType.requestClover){
				ids.Add(current.Value.id);
				// Requests are answered by sender, so the server call takes the senders' ids while
				// the mail ids are kept for local deletion.
				tribalIds.Add((long)current.Value.senderShowID);
			}
		}
		if (ids.Count>0){
			SystemDialog.showConnectingSplash(0.1f);
			yield return StartCoroutine(DBCgiveCloverExt.giveClover(dbManager, tribalIds.ToArray()));
			mailbox.justSentSomething = true;
			SystemDialog.hideConnectingSplash();
			yield return StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "mail", "allRequestClovers"),""));
			foreach (int id in ids){
				mailbox.deleteMail(id);	
			}
		}
		
		//delete message
		ids.Clear();
		foreach(KeyValuePair<int, Mail> current in mailbox.mails){
			if (current.Value.type==(int)Mailbox.MailType.helpEvent){
				ids.Add(current.Value.id);
			}
		}
		if (ids.Count>0){
			// Points scale with the count: 4 help-event mails add 4 ×
			// friendFinishYourEventFriendPoint. The mails are deleted locally before the server
			// delete starts, and that coroutine is not awaited, so updateInfo runs without waiting
			// for it.
			dbManager.tribeInfo.addFriendlyPoint(ids.Count*dbManager.friendFinishYourEventFriendPoint);
			foreach (int id in ids){
				mailbox.deleteMail(id);	
			}
			StartCoroutine(DBCdelMessageExt.delMessage(dbManager, ids.ToArray()));
		}
		
		updateInfo();
	}
	
	// --------------------------------------------------
	public void onRefresh(GameObject go){
		// The cooldown starts before the fetch, so the button stays disabled however long the
		// fetch takes.
		refreshTimer = refreshDelay;
		refreshBtn.enabled=false;
		StartCoroutine(refreshAnim());
	}
	
	IEnumerator refreshAnim(){
		SystemDialog.showConnectingSplash(0.1f);
		yield return StartCoroutine(mailbox.fetchMail());
		updateInfo();
		SystemDialog.hideConnectingSplash();
	}
}

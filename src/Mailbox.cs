/*
 * Keeps the player's mails, gifts and defence reports, and mirrors the mail dictionary to a local
 * file. It runs server work as DatabaseManager coroutines. initialize must run first: it stores
 * the manager and loads the archive through parseMail. fetchMail has the manager read messages and
 * gifts, passing this mailbox. Deletions change local state at once, while the server delete runs
 * as a coroutine that is not awaited. Only the mails dictionary is archived, so defence reports
 * and gifts exist only in memory.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class Mailbox : MonoBehaviour {
	public enum MailType{
		gmGift = 1,
		gmMessage = 2,
		pvpGiveup = 3,
		defenceReport = 4,
		addFriend = 5,
		friendAttack = 6,
		requestClover = 7,
		giveClover = 8,
		returnClover = 9,
		helpEvent = 10,
		other = 11,
	}
	
	public const string mailArchiveFilename = "mail.dat";
	
	private DatabaseManager dbManager;
	public bool newMailArrives;
	public bool justSentSomething;

	public Dictionary<int, Mail> mails = new Dictionary<int, Mail>();
	
	public List<Gift> gifts = new List<Gift>();
	
	public List<Mail> defenceReports = new List<Mail>();
	
	public int mailsUpperLimit = 100;
	
	public void initialize(DatabaseManager dbManager){
		this.dbManager = dbManager;
		readArchive();
	}
	public IEnumerator fetchMail(){
		// Counted before reading, so only new ids raise newMailArrives. Replacing an existing id
		// or adding a defence report leaves the count unchanged.
		int mailCnt = mails.Count;
		yield return StartCoroutine(dbManager.readMessage(this));
		yield return StartCoroutine(dbManager.readGift(this));
		if(mailCnt < mails.Count){
			newMailArrives = true;
			updateArchive();
		}
	}
	public void deleteMail(int mailID){
		//同步刪除server上的mail
		base.StartCoroutine(dbManager.delMessage(new int[]{mailID}));
		mails.Remove(mailID);
		updateArchive();
	}
	public void clearDefenceReport(){
		if(defenceReports.Count <= 0) return;
		// All report ids go in one server request. The local list is cleared without waiting for
		// that request.
		int[] delIDs = new int[defenceReports.Count];
		for(int i = 0;i < defenceReports.Count;++i){
			delIDs[i] = defenceReports[i].id;
		}
		base.StartCoroutine(dbManager.delMessage(delIDs));
		defenceReports.Clear();
	}

	public IEnumerator receiveGift(int mailID){
		//回傳領取郵件成功
		Gift target = gifts.Find(x => x.messageID == mailID);
		// An id with no matching gift ends here without contacting the server.
		if(target == null) yield break;
		SystemDialog.showConnectingSplash(0.1f);
		yield return StartCoroutine(dbManager.receiveGift(mailID));
		SystemDialog.hideConnectingSplash();
		// Each item is routed by its type value: 3510 to 3579 goes to formulaList, 10000 and up
		// goes to the skin list, and anything else is added to the tribe. For example, 3579 is a
		// formula, while 3580 goes to the tribe.
		for(int i = 0;i < target.item.Length;++i){
			if(target.item[i].type>= 3510 && target.item[i].type < 3580){
				if(!dbManager.formulaList.Contains(target.item[i].type)){
					dbManager.formulaList.Add(target.item[i].type);
				}
			}
			else if(target.item[i].type >= 10000){
				if(!dbManager.possessDinoSkinsList.Contains(target.item[i].type)){
					dbManager.possessDinoSkinsList.Add(target.item[i].type);
					dbManager.missionCenter.updateMissionProgress();
				}
			}
			else{
				target.item[i].addToTribe(dbManager.tribeInfo);
			}
		}
		// Also sends a server delete and rewrites the archive.
		deleteMail(mailID);
	}
	public void parseGift(JsonData data){
		// Each call replaces the whole gift list rather than merging.
		gifts.Clear();
		for(int i = 0;i < data.Count;++i){
			Gift gift = new Gift(data[i]);
			gifts.Add (gift);
		}
	}
	
	public void parseMail(string rawData){
		parseMail(JsonMapper.ToObject(rawData));
	}
	
	public void parseMail(JsonData data){
		for(int i = 0;i < data.Count;++i){
			Mail m = new Mail(data[i]);
			// Defence reports keep the first copy of an id. Other mail types let a later copy with
			// the same id overwrite the earlier one.
			if(m.type == (int)MailType.defenceReport){
				if(defenceReports.Find(x => x.id == m.id)==null)
					defenceReports.Add(m);
			}
			else if(mails.ContainsKey(m.id)){
				mails[m.id] = m;
			}
			else{
				mails.Add(m.id, m);
			}
		}
	}
	
	public void delMailFromArchive(JsonData delList){
		int[] delIDs = JsonToValue.IntArray(delList, "delId", null);
		for(int i = 0;i < delIDs.Length;++i){
			mails.Remove(delIDs[i]);
		}
		updateArchive();
	}
	
	public void readArchive(){
		string fileText = dbManager.readFromFile(mailArchiveFilename);
		if(!string.IsNullOrEmpty(fileText))
			parseMail(fileText);
	}
	public void updateArchive(){
		JsonData obj = new JsonData();
		// Writes a JSON array that parseMail reads back on the next readArchive.
		foreach(Mail mail in mails.Values){
			obj.Add(mail.ToObject());
		}
		dbManager.writeToFile(mailArchiveFilename, JsonMapper.ToJson(obj));
	}
	public int getMailCount(){
		return mails.Count;
	}
	public int getGiftCount(){
		return gifts.Count;
	}
}

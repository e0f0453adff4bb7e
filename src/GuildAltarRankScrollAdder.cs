/*
 * Builds the altar ranking list. For each member record it sums the devoted amounts by the star
 * level of each devoted dino, then sorts members by those sums. It fills reusable row objects in
 * the scroll content: rows are created only when more are needed, and spare rows are hidden rather
 * than destroyed. With more than seven rows, the content height grows to fit them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class GuildAltarRankScrollAdder : UIScrollFieldAdder {

	private DatabaseManager dbManager;

	public Transform altarRankPrefab;

	private List<Transform> items = new List<Transform>();
	private float offsetX = 4.25f;

	public void initializingAdder (GuildAltarRankAction altarRankAction)
	{
		base.initializingAdder ();
		dbManager = DatabaseManager.getRuntime();
	}

	public override void updateInfo()
	{
		var records = dbManager.guildAltarCurRecordList.memberRecordList;
		// This local shadows the field of the same name, so the row list is reached below as
		// this.items.
		var items = dbManager.guildStaticAltarDevoteInfo.altarDevoteItems;
		var members = dbManager.guildDetail.members;
		var rank = new List<GuildAltarRankInfoObject>();
		for (int i = 0; i < records.Count; i++) {
			var r = new GuildAltarRankInfoObject();
			// A record's member may have left the guild; a missing member gives null here and
			// the row keeps an empty name.
			var member = members.Find (m => m.memberId == records [i].memberId);
			r.memberName = member != null ? member.name : string.Empty;
			for (int j = 0; j < records[i].recordList.Count; j++) {
				// Each record entry is matched to its static devote item by sn. That item's dino
				// gives the star level, which decides which total receives the amount.
				var devoteItem = items.Find (item => item.sn == records [i].recordList [j].sn);
				var starLv = dbManager.dinoSettings [devoteItem.dinoId].starLevel;
				switch (starLv) {
				case 5: 
					r.fiveStars += records [i].recordList [j].amount;
					break;
				case 4: 
					r.fourStars += records [i].recordList [j].amount;
					break;
				case 3: 
					r.threeStars += records [i].recordList [j].amount;
					break;
				case 2: 
					r.twoStars += records [i].recordList [j].amount;
					break;
				case 1: 
					r.oneStar += records [i].recordList [j].amount;
					break;
				}

			}
			rank.Add (r);
		}

		rank.Sort (sortByDevoteScore);

		if (this.items.Count < records.Count) {
			for (int i = this.items.Count; i < records.Count; ++i) {
				createNewElement (i);
			}
		}

		for (int i = 0; i < this.items.Count; ++i) {
			if (i < records.Count) {
				this.items [i].GetComponent<GuildAltarRankDisplay> ().setItem (rank [i]);
				showAnItem (this.items [i]);
			} else {
				hideAnItem (this.items [i]);
			}
		}
		
		content.width = scrollField.width;
		if (records.Count <= 7) {
			content.height = scrollField.height;
		} else {
			// Example: ten rows 1.0 high, margins 0.1 each and paddings 0.2 each give 0.4 + 10 +
			// 2.0 = 12.4.
			content.height = padding.y + padding.w;
			content.height += this.items [0].GetComponent<UIComponent> ().height * records.Count;
			content.height += (margin.y + margin.w) * records.Count;
		}
	}
	
	protected override void createNewElement (int i) {
		Transform item = Instantiate (altarRankPrefab);
		item.GetComponent<GuildAltarRankDisplay> ().initialize ();
		
		items.Add (item);
		content.addChild (item.GetComponent<UIIcon> ());

		Vector3 itemPosition = new Vector3 (offsetX, 0.0f, - 0.1f);
		float itemHeight = item.GetComponent<UIComponent> ().height;
		if (i == 0) {
			// The first row sits half a row below the top padding and margin. Each later row is
			// one row height plus both margins below the previous one; with height 1, margins 0.1
			// and padding 0.2 that gives -0.8, then -2.0.
			itemPosition.y = - padding.y - margin.y - itemHeight / 2.0f;
		} else {
			itemPosition.y = items [i - 1].localPosition.y;
			itemPosition.y -= itemHeight + margin.y + margin.w;
		}
		
		item.localPosition = itemPosition;
	}

	private int sortByDevoteScore(GuildAltarRankInfoObject x, GuildAltarRankInfoObject y) {
		// Star counts are weighted by powers of 100 and compared y to x, so larger scores sort
		// first. For example, one five-star scores 100000000 and ranks above fifty four-stars at
		// 50000000.
		var xScore = x.fiveStars * 100000000 + x.fourStars * 1000000 + x.threeStars * 10000 + x.twoStars * 100 + x.oneStar * 1;
		var yScore = y.fiveStars * 100000000 + y.fourStars * 1000000 + y.threeStars * 10000 + y.twoStars * 100 + y.oneStar * 1;
		return yScore.CompareTo (xScore);
	}
}

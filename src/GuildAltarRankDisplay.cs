/*
 * Fills one row of the altar ranking: setItem keeps the given entry and at once writes the member
 * name and the devoted amounts per star level, five down to one, into the labels.
 */
using UnityEngine;

public class GuildAltarRankDisplay : UIIcon {
	private GuildAltarRankInfoObject rankInfo;
	
	[Header ("---- Component handlers ---------------------------")]
	public TextMeshEx memberName;
	public TextMeshEx fiveStar;
	public TextMeshEx fourStar;
	public TextMeshEx threeStar;
	public TextMeshEx twoStar;
	public TextMeshEx oneStar;
	
	public void initialize ()
	{
	
	}
	
	public void setItem(GuildAltarRankInfoObject rankInfo) {
		this.rankInfo = rankInfo;
		updateInfo ();
	}
	
	/// <summary>
	/// Reads the stored entry, so setItem must have run first.
	/// </summary>
	public void updateInfo()
	{
		memberName.setText (rankInfo.memberName);
		fiveStar.setText (rankInfo.fiveStars.ToString ());
		fourStar.setText (rankInfo.fourStars.ToString ());
		threeStar.setText (rankInfo.threeStars.ToString ());
		twoStar.setText (rankInfo.twoStars.ToString ());
		oneStar.setText (rankInfo.oneStar.ToString ());
	}
	
}

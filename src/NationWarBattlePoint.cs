/*
 * A map icon for one battle point. initialize finds child objects by name, sets the localized
 * point name from the map ID and this icon's id, and routes tap and press-end events to
 * NationWarMap.attackBattlePoint. updateInfo reads the shared nation war status for this id,
 * writes the three nation scores into labels, and decodes the dominate byte into owner nation
 * indices. It then sets the owner icons, background width, title position and proportional score
 * bars by owner count. initialize must run first, because updateInfo uses the manager and child
 * references it stores.
 */
using UnityEngine;
using System.Collections.Generic;

public class NationWarBattlePoint : UIIcon
{
	/////////////////////////////////////////////////////////
	// Local variable
	/////////////////////////////////////////////////////////
	private DatabaseManager dbManager;	// 범용 데이터 베이스
	private NationWarMap nationWarMap;

	// 화면 상단에 표시되는 각 군지별 점령 포인트
	public TextMeshEx battlePointName;
	public TextMeshEx[] ScoreLabels;

	/// <summary>
	/// Indexed by nation 0 to 2 from the dominate bits, like nationColor.
	/// </summary>
	public Sprite[] battlePointOwnerIcon;
	
	/// <summary>
	/// Each bar carries a UIIcon whose id selects which nation's score sets its width. Bars are
	/// laid end to end in array order.
	/// </summary>
	public Transform[] pointBars;
	
	private Transform backPlane;

	private UIIcon battlePointOwner;
	private UIIcon battlePointOwner2;

	public Color[] nationColor;

	private int totalScores;
	
	/// //////////////////////////////////////////////////////////////////////////

	public void initialize(NationWarMap nationWarMap, int mapID)
	{
		dbManager = DatabaseManager.getRuntime();
		this.nationWarMap = nationWarMap;
		
		battlePointName = transform.Find("BattlePointName").GetComponent<TextMeshEx>();

		// The locale key joins the map ID and this icon's id, so each point has its own name per
		// map.
		battlePointName.setText(dbManager.localeString("nationWar", "battlePoint", mapID.ToString(), id.ToString()));

		backPlane = transform.Find ("BackPlane");
		battlePointOwner = transform.Find ("BattlePointOwner").GetComponent<UIIcon> ();
		battlePointOwner2 = transform.Find ("BattlePointOwner2").GetComponent<UIIcon>();

		UIEventListener UIL = transform.GetComponent<UIEventListener>();
		
		// 중간에 jenkins빌드 하느라 얼추 맞춘 옵션 값 적용
		UIL.OnTapDelegateList += attackBattlePoint;
		UIL.OnPressEndDelegateList += attackBattlePoint;
	}
	
	private int[] nationScores = new int[3];
	List<int> ownerIDs = new List<int>();
	
	
	/// <summary>
	/// Background widths: the special value is used only when two owners are shown.
	/// </summary>
	int normalScale = 110, specialScale = 130;

	/// <summary>
	/// Full bar lengths: a bar's x scale is this value times its nation's share of the total score.
	/// </summary>
	int normalPointBarSire = 200, specialPointBarSize = 215;

	float normalTitlePositionX = 0.58f, specialTitlePositionX = 0.64f;

	public void updateInfo()
	{
		NationWarDymanicInfoObject nationWarStatus = dbManager.nationWarStatus;
		totalScores = 0;
		// The scores entry for this id is indexed by nation, and the loop reads indices 0 to 2. It
		// also sums them into the divisor used for bar widths.
		nationScores = nationWarStatus.scores[id];

		for (int i = 0; i < 3; ++i)
		{
			ScoreLabels[i].setText(nationScores[i].ToString());
			totalScores += nationScores[i];
		}
		ownerIDs.Clear();
		// Each of the three low bits marks one nation as owner. For example, 0x5 (binary 101)
		// gives owners [0, 2]: nation 0 goes in the first icon slot and nation 2 in the second.
		byte auth = nationWarStatus.dominate[id];

		if ((auth & 0x1) > 0) ownerIDs.Add(0);
		if ((auth & 0x2) > 0) ownerIDs.Add(1);
		if ((auth & 0x4) > 0) ownerIDs.Add(2);


		// Bars are chained. Each bar starts at the previous bar's x plus that bar's rendered width
		// from its SpriteRenderer bounds, and the first starts at this fixed origin.
		float previousBarSizeRatio = 0f;
		Vector3 previousBarTransform = new Vector3(-0.4503f, -1.1651f, 0f);

		// Counts 0 and 3 both show no owner icon and a white number. Only count 0 also collapses
		// the bars, while count 3 keeps proportional bars.
		switch(ownerIDs.Count) {
		case 0 : //no owner
			//owner icon display
			battlePointOwner.transform.Find("OwnerIcon").GetComponent<SpriteRenderer>().sprite = 
					(Sprite)null;
		battlePointOwner.transform.Find("PointNum").GetComponent<SpriteRenderer>().color = 
				Color.white ;
		
			backPlane.localScale = new Vector3( normalScale, backPlane.localScale.y );
			battlePointName.transform.localPosition = 
					new Vector3(normalTitlePositionX, battlePointName.transform.localPosition.y,-0.1f);

			for (int i = 0; i < pointBars.Length; ++i) {
				// With no owner every bar gets zero width, so its bounds width is zero and all
				// bars are placed at the origin.
				pointBars[i].localScale = new Vector3(0f, pointBars[i].localScale.y);
				pointBars[i].localPosition = new Vector3 (
					previousBarTransform.x + previousBarSizeRatio, 
						previousBarTransform.y  
					);
				previousBarSizeRatio = 
						pointBars[i].GetComponent<SpriteRenderer>().bounds.size.x;
				previousBarTransform = pointBars[i].localPosition;
			}
			battlePointOwner2.hide();
			break;

			
		case 1: //only 1 owner
			//owner icon display
			battlePointOwner.transform.Find("OwnerIcon").GetComponent<SpriteRenderer>().sprite = 
					battlePointOwnerIcon[ownerIDs[0]];
			battlePointOwner.transform.Find("PointNum").GetComponent<SpriteRenderer>().color = 
					nationColor[ownerIDs[0]];
			
			backPlane.localScale = new Vector3( normalScale, backPlane.localScale.y );
			battlePointName.transform.localPosition = 
					new Vector3(normalTitlePositionX, battlePointName.transform.localPosition.y,-0.1f);
		
			for (int i = 0; i < pointBars.Length; ++i) {
				// For example, scores 30, 10 and 60 give a total of 100, so the bar with id 0 gets
				// an x scale of 200 * 0.3 = 60.
				float barSize = nationScores[pointBars[i].GetComponent<UIIcon>().id]/(float) totalScores;
				pointBars[i].localScale = new Vector3(normalPointBarSire*barSize, pointBars[i].localScale.y);
				pointBars[i].localPosition = new Vector3 (
					previousBarTransform.x + previousBarSizeRatio, 
					previousBarTransform.y  
					);
				previousBarSizeRatio = 
						pointBars[i].GetComponent<SpriteRenderer>().bounds.size.x;
				previousBarTransform = pointBars[i].localPosition;
			}
			battlePointOwner2.hide();
			break;
		case 2: //two owner
			//owner icon display

			battlePointOwner.transform.Find("OwnerIcon").GetComponent<SpriteRenderer>().sprite = 
					battlePointOwnerIcon[ownerIDs[0]];
			battlePointOwner.transform.Find("PointNum").GetComponent<SpriteRenderer>().color = 
					nationColor[ownerIDs[0]];
			
			//owner icon2 display
			battlePointOwner2.transform.Find("OwnerIcon").GetComponent<SpriteRenderer>().sprite = 
					battlePointOwnerIcon[ownerIDs[1]];
			battlePointOwner2.transform.Find("PointNum").GetComponent<SpriteRenderer>().color = 
					nationColor[ownerIDs[1]];

			// Two owners widen the background to 130, shift the title right, lengthen the full bar
			// to 215 and show the second owner icon.
			backPlane.localScale = new Vector3( specialScale, backPlane.localScale.y );
			battlePointName.transform.localPosition = 
					new Vector3(specialTitlePositionX, battlePointName.transform.localPosition.y,-0.1f);

			for (int i = 0; i < pointBars.Length; ++i) {
				float barSize = nationScores [pointBars [i].GetComponent<UIIcon> ().id] / (float)totalScores;
				pointBars [i].localScale = new Vector3 (specialPointBarSize * barSize, pointBars [i].localScale.y);
				pointBars[i].localPosition = new Vector3 (
					previousBarTransform.x + previousBarSizeRatio, 
					previousBarTransform.y  
					);
				previousBarSizeRatio = pointBars[i].GetComponent<SpriteRenderer>().bounds.size.x;
				previousBarTransform = pointBars[i].localPosition;
			}
			battlePointOwner2.show();
			break;
		// All three bits set is shown with no owner icon, like count 0, but bar widths still
		// follow score shares.
		case 3://no owner(movable)
			//owner icon display
			battlePointOwner.transform.Find("OwnerIcon").GetComponent<SpriteRenderer>().sprite = 
					(Sprite)null;
			battlePointOwner.transform.Find("PointNum").GetComponent<SpriteRenderer>().color = 
					Color.white ;
			
			backPlane.localScale = new Vector3( normalScale, backPlane.localScale.y );
			battlePointName.transform.localPosition = 
					new Vector3(normalTitlePositionX, battlePointName.transform.localPosition.y,-0.1f);
		
			for (int i = 0; i < pointBars.Length; ++i) {
				float barSize = nationScores[pointBars[i].GetComponent<UIIcon>().id]/(float) totalScores;
				pointBars[i].localScale = new Vector3(normalPointBarSire*barSize, pointBars[i].localScale.y);
				pointBars[i].localPosition = new Vector3 (
					previousBarTransform.x + previousBarSizeRatio, 
					previousBarTransform.y   
					);
				previousBarSizeRatio = 
						pointBars[i].GetComponent<SpriteRenderer>().bounds.size.x;
				previousBarTransform = pointBars[i].localPosition;
			}
			battlePointOwner2.hide();
			break;
		}
	}
	
	/// <summary>
	/// The GameObject parameter only matches the event delegate's signature; this point's id is
	/// what gets sent.
	/// </summary>
	public void attackBattlePoint(GameObject go)
	{
		nationWarMap.attackBattlePoint(id);
	}
}

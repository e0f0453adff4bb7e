/*
 * Builds one ranking entry per nation from the shared nation war status, sorts the entries by
 * standing, and hands them in order to the display rows. show refreshes this data before the bar
 * becomes visible. The rows receive this bar in initialize and can call checkRankingReward to open
 * the ranking dialog for a nation.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class NationWarRankingInfo
{
	public int nationID;
	public int nationRanking;
	public int nationBattlePointNum;
	public int nationTotalSrore;
	
	public NationWarRankingInfo(int nationID, int nationRanking, int nationBattlePointNum, int nationTotalSrore)
	{
		this.nationID = nationID;
		this.nationRanking = nationRanking;
		this.nationBattlePointNum = nationBattlePointNum;
		this.nationTotalSrore = nationTotalSrore;
	}
}

public class NationWarBattleSituationBar : UIIcon
{
	private DatabaseManager dbManager;
	private WindowManager windowManager;
	
	public NationWarStituationDisplay[] nationWarRankingDisplayList;
	
	List<NationWarRankingInfo> nationWarRankingInfo = new List<NationWarRankingInfo>();
	
	
	int totalScore;
	
	public void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		windowManager = WindowManager.getRuntime();
		
		// 정보 UI 초기화, 국가 명, 아이콘, 버튼 리스너 설정한다.
		for (int i = 0; i < nationWarRankingDisplayList.Length; ++i)
		{
			nationWarRankingDisplayList[i].initialize(this);
		}
	}
	
	public void updateInfo()
	{
		// 현재 전쟁 관련 정보로 랭킹 계산함
		checkBattleSituation();
		
		// 국가별 정보 갱신
		for (int i = 0; i < nationWarRankingDisplayList.Length; ++i)
		{
			// Display i gets the i-th sorted entry, so the first display shows the lowest
			// nationRanking value. The list holds exactly three entries, so there can be at most
			// three displays.
			nationWarRankingDisplayList[i].updateInfo(nationWarRankingInfo[i]);
		}
	}
	
	void checkBattleSituation()
	{
		NationWarDymanicInfoObject nationWarStatus = dbManager.nationWarStatus;
		
		// 현재 국가별 랭킹을 집계 - 점령한 거점 개수, 점수, 랭킹 
		nationWarRankingInfo.Clear();
		
		for (int i = 0; i < 3; ++i)
		{
			nationWarRankingInfo.Add(new NationWarRankingInfo(i, nationWarStatus.nationStandings[i], nationWarStatus.nationStationCount[i], nationWarStatus.nationTotalScores[i]));
		}
		
		// Ascending by nationRanking: standings [2, 1, 3] for nations 0, 1, 2 reorder to nations
		// 1, 0, 2.
		nationWarRankingInfo.Sort((x, y) => x.nationRanking.CompareTo(y.nationRanking));
	}
	
	public void checkRankingReward(int nationID)
	{
		// The dialog receives the ranking entry type and the nation id as its arguments.
		windowManager.open("nationWarDialogs", new object[]{NationWarDialogs.NationWarDialogEntry.ranking, nationID});
	}
	
	
	public override void show()
	{
		// Entries are rebuilt before the base show, so the bar never appears with stale rankings.
		updateInfo();
		
		base.show();
	}
}

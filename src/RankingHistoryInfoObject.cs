/*
 * Summarises a player's ranking history: a profit value, attack and defence win counts with their
 * totals, and a time-ordered list of points. For JSON input, the list holds the logged entries
 * from "rankInfoList" followed by one extra entry for the present moment. init then replaces the
 * list's contents with that array.
 */
using System;
using System.Collections.Generic;
using LitJson;

[Serializable]
public class RankingHistoryInfoObject
{
    [Serializable]
    public class HistoryData
    {
        public long time;
        public int point;

        public HistoryData(long time = 0, int point = 0)
        {
            this.time = time;
            this.point = point;
        }
    }
    public int profitSP;
    public int atkWinCnt;
    public int atkTotal;
    public int defWinCnt;
    public int defTotal;
    public List<HistoryData> history = new List<HistoryData>();

    public RankingHistoryInfoObject()
    {

    }

    public RankingHistoryInfoObject(int profitSP, int atkWinCnt, int atkTotal, int defWinCnt, int defTotal, HistoryData[] history)
    {
        init(profitSP, atkWinCnt, atkTotal, defWinCnt, defTotal, history);
    }

    public RankingHistoryInfoObject(JsonData json)
    {
        HistoryData[] history;
        if (json.Contains("rankInfoList"))
        {
            // Reserves one slot beyond the logged entries for the current rank. For example, three
            // logged entries give an array of four: indices 0 to 2 come from the log and index 3
            // is filled below.
            history = new HistoryData[json["rankInfoList"].Count + 1];
            for (int i = 0; i < history.Length - 1; i += 1)
            {
                history[i] = new HistoryData(JsonToValue.Long(json["rankInfoList"][i], "logTime", Database.INVALID),
                                             JsonToValue.Int(json["rankInfoList"][i], "rank", Database.INVALID));
            }
        }
        else
        {
            // With no log, the array holds only the current-rank entry.
            history = new HistoryData[1];
        }
        // Stamps the last slot with DatabaseManager.now and the top-level "rank", so the history
        // always ends with the present value, even when the log is empty.
        history[history.Length - 1] = new HistoryData(DatabaseManager.now, JsonToValue.Int(json, "rank", Database.INVALID));

        init(JsonToValue.Int(json, "profitSp", Database.INVALID),
             JsonToValue.Int(json["winRate"], "attackWinCount", Database.INVALID),
             JsonToValue.Int(json["winRate"], "attackTotal", Database.INVALID),
             JsonToValue.Int(json["winRate"], "defendWinCount", Database.INVALID),
             JsonToValue.Int(json["winRate"], "defendTotal", Database.INVALID), 
             history
             );
    }

    private void init(int profitSP, int atkWinCnt, int atkTotal, int defWinCnt, int defTotal, HistoryData[] history)
    {
        this.profitSP = profitSP;
        this.atkWinCnt = atkWinCnt;
        this.atkTotal = atkTotal;
        this.defWinCnt = defWinCnt;
        this.defTotal = defTotal;
        // Clearing first makes init replace the history rather than append to it.
        this.history.Clear();
        this.history.AddRange(history);
    }
}

/*
 * Tracks up to three level challenges, keyed by ChallengeType number, and turns their results into
 * a star count. init registers which challenges apply, updateChallenge feeds game values into
 * them, and checkStarNumber reads their finished flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeInfoObject
{
    public int type;
    public float count;
    public float targetCount;
    /// <summary>
    /// Challenges start as finished, so one that never receives an update counts as met.
    /// </summary>
    public bool finished = true;

    public ChallengeInfoObject(){}

    public ChallengeInfoObject(int typeID, float targetCount = 0, float count = 0,  bool finished = true)
    {
        init(typeID, targetCount, count,finished);
    }
    
    private void init(int typeID, float targetCount, float count, bool finished)
    {
        type = typeID;
        this.targetCount = targetCount;
        this.count = count;
        this.finished = finished;
    }
}

public class PVEScorerController : MonoBehaviour 
{
    private Dictionary<int, ChallengeInfoObject> challengeList = new Dictionary<int, ChallengeInfoObject>();

    public enum ChallengeType
    {
        PassLevelChallenge,
        TimerChallenge,
        SoldierChallenge
    };

    public int startType;

    void Update()
    {
    }

    /// <summary>
    /// startType picks the set: 0 or below registers all three, 1 timer and soldier, 2 soldier
    /// only, 3 timer only, and 4 or more none. A second call throws, because Dictionary.Add rejects
    /// existing keys.
    /// </summary>
    public void init( float soldierNum, float timerTarget, int startType = 0)
    {
        this.startType = startType;

        if (startType >= 4)
            return;

        if (startType < 1)
        {
            challengeList.Add(0, new ChallengeInfoObject(0, 0, 0, true));
        }
        if (startType != 2)
        {
            challengeList.Add(1, new ChallengeInfoObject(1, timerTarget, 0, true));
        }
        if (startType != 3)
        {
            challengeList.Add(2, new ChallengeInfoObject(2, soldierNum, 0, true));
        }
    }
    /// <summary>
    /// 만약 숫자가 아니라 ( ex: 기간내에 파워 돌 1개 이상 사용 ) 등으로 체크 해야 한다면 boolean flag로 처리 하기 바람...
    /// </summary>
    /// <param name="type">체크할 타입</param>
    /// <param name="chelengeValue">체스 하고자 하는 값</param>
    public void updateChallenge( ChallengeType type, float chelengeValue )
    {


        if (!challengeList.ContainsKey((int)type))
            return;

        ChallengeInfoObject tmp_challengeInfo = challengeList[(int)(type)];
        switch(type)
        {
            case ChallengeType.PassLevelChallenge :     // pass 여부 체크는 finished 타입
                if(chelengeValue == 1)
                {
                    tmp_challengeInfo.finished = true;
                }
                else
                {
                    tmp_challengeInfo.finished = false;
                }
                break;

            case ChallengeType.SoldierChallenge : // 추가된 값을 비교한다 : count는 적군이 받은 힐링값 (힐 병정. 제외)
                tmp_challengeInfo.count += chelengeValue;
                // count accumulates, and the challenge stays met while the total does not exceed
                // targetCount: a target of 100 after 60 and 50 gives 110, which fails.
                tmp_challengeInfo.finished = (tmp_challengeInfo.targetCount < tmp_challengeInfo.count)? false : true;
                break;

            case ChallengeType.TimerChallenge : // 현재 타이머와 비교한다.
                tmp_challengeInfo.count = chelengeValue;
                // count is replaced on each call; a target of 120 is met at 119.5 but not at 120.
                tmp_challengeInfo.finished = ((tmp_challengeInfo.targetCount > tmp_challengeInfo.count)? true : false);
                break;

            default :
                break;
        }

    }

    /// <summary>
    /// Throws KeyNotFoundException for a type that init did not register.
    /// </summary>
    public bool checkChallengeWithType(ChallengeType type)
    {
        ChallengeInfoObject tmp_challengeInfo = challengeList[(int)(type)];

        return tmp_challengeInfo.finished;
    }

    public int checkStarNumber()
    {
        // Returns 4 when no challenges were registered. Otherwise a failed pass challenge gives 0,
        // pass and timer add 1 each and soldier adds 2, with unregistered ones counted as met.
        if (startType >= 4)
            return 4;

        int starNum = 0;

        ChallengeInfoObject tmp_challengeInfo = null;

        if (challengeList.ContainsKey(0))
        {
             tmp_challengeInfo = challengeList[0];
            starNum = (tmp_challengeInfo.finished) ? 1 : 0;

            if (starNum == 0)
            {
                return 0;
            }
        }
        else
        {
            starNum = 1;
        }

        // For example, with all three registered, pass met, timer failed and soldier met: 1 + 0 +
        // 2 = 3.
        if (challengeList.ContainsKey(1))
        {
            tmp_challengeInfo = challengeList[1];
            starNum += tmp_challengeInfo.finished ? 1 : 0;
        }
        else
        {
            starNum++;
        }

        if (challengeList.ContainsKey(2))
        {
            tmp_challengeInfo = challengeList[2];
            starNum += tmp_challengeInfo.finished ? 2 : 0;
        }
        else
        {
            starNum += 2;
        }

        return starNum;
    }

}

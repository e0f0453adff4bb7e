/*
 * Owns a villager's AI queue and personality. Queued entries are AIbase type names held in
 * parallel lists of names, durations and parameters, and the head entry is the one attached as a
 * component. setAI replaces the whole queue; nextAI drops the head, tops up the queue through
 * selectNextAI when it would run dry, and attaches the new head after destroying every existing
 * AIbase. initialize must run first: it derives extraversion and neuroticism from a hash of the
 * villager's name, and these seed the disgust and tension levels that updateMoods maps to a mood
 * and getGossipGroup uses to pick a line.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIcontroller : MonoBehaviour
{
	public enum MoodType
	{
		likeable, fulfilled, calm, sad, disgust, angry, surprise, happy
	}

	public enum EmotionTargetType
	{
		home, totem, dino, social, excite
	}




	private SLGpeople		slgPeople;
	/// <summary>
	/// Kept in step with durations and parameters: every add, clear or remove touches all three
	/// lists at the same index.
	/// </summary>
	private List<string>	aiList = new List<string>();
	private List<float>		durations = new List<float>();
	private List<object[]>	parameters = new List<object[]>();
	private string			lastAI;
	private int				performedAI;

	public MoodType			currentMood;
	public float			disgustLevel;
	public float			tensionLevel;
	public int				gossipCounter;
	public string[]			gossipParams;

	public DatabaseManager	dbManager	{ get; private set; }

	public int				favorite	{ get; private set; }
	public int				extraversion{ get; private set; }
	public int				neuroticism	{ get; private set; }
	/// <summary>
	/// Points in (extraversion, neuroticism) space, indexed by EmotionTargetType; likeableLevel
	/// measures the distance to them.
	/// </summary>
	public readonly Vector2[] emotionTargetProperties = { 
		new Vector2(8, 1), new Vector2(1, 5), new Vector2(8, 8), new Vector2(9, 4), new Vector2(8, 2) 
	};

	//! 초기화.
	public void initialize(SLGpeople slgPeople)
	{
		dbManager = DatabaseManager.getRuntime();

		this.slgPeople = slgPeople;
		setPersonality();
		// Centres both levels on 4.5, the midpoint of the 0-9 trait range, so each starts between
		// -4.5 and 4.5.
		disgustLevel = neuroticism - 4.5f;
		tensionLevel = extraversion - 4.5f;
		performedAI = 0;
		gossipCounter = Random.Range(0, 3);
	}

	private void setPersonality()
	{
		// Sums the character codes of the hash mod 100 to get a value from 0 to 99; for example, i
		// = 47 gives extraversion 7 and neuroticism 4. Personality therefore depends only on the
		// hashed name.
		string hashedName = DatabaseManager.md5(slgPeople.villager.name);
		int i = 0;

		foreach (char c in hashedName.ToCharArray())
			i = (i + (int)c) % 100;

		extraversion = i % 10;
		neuroticism = (i / 10) % 10;

		float[] favorRates = {
			likeableLevel(EmotionTargetType.home),
            likeableLevel(EmotionTargetType.totem),
			likeableLevel(EmotionTargetType.dino)
		};

		// Picks home, totem or dino by the highest likeableLevel; because the comparison is
		// strict, a tie goes to the earlier index.
		int favor = 0;
		for (i = 1; i < 3; i++)
			if (favorRates[i] > favorRates[favor])
				favor = i;

		favorite = favor;
	}

	//! 리소스 파괴.
	public void destroy()
	{
		// Queues AIfadeout behind the current head before that AI is ended.
		addAI("AIfadeout");
		getCurrentAI().ending();

		Destroy(this);
	}

	//! 현재 ai 찾아오기.
	public AIbase getCurrentAI()
	{
		if (aiList.Count == 0)
			return null;

		// Looks up the component by the queued type name; GetComponent(string) yields null if no
		// such component is attached.
		return GetComponent(aiList[0]) as AIbase;
	}

	public string getCurrentAIname()
	{
		if (aiList.Count == 0)
			return "none";

		return aiList[0];
	}

	public string getLastAIname()
	{
		return lastAI;
	}


	//! ai의 동작을 대기열에 몇초간 추가.
	//! duration이 음수이면 무한히 진행됨.
	public void addAI(string aiName, float duration = -1, params object[] param)
	{
		aiList.Add(aiName);
		durations.Add(duration);
		parameters.Add(param);
	}

	//! ai의 동작을 대기열을 무시하고 변경.
	public void setAI(string aiName, float duration = -1, params object[] param)
	{
		// Records the replaced head name, or "none", as lastAI before the lists are cleared.
		lastAI = getCurrentAIname();

		aiList.Clear();
		durations.Clear();
		parameters.Clear();

		aiList.Add(aiName);
		durations.Add(duration);
		parameters.Add(param);

		applyAI(aiName, duration, param);
	}

	//! 새로운 ai를 대기열에서 꺼냄.
	public void nextAI()
	{
		// When only the head remains, removing it would empty the queue, so selectNextAI first
		// appends exactly one entry; both of its paths add one.
		if (aiList.Count < 2)
			selectNextAI();

		lastAI = getCurrentAIname();

		aiList.RemoveAt(0);
		durations.RemoveAt(0);
		parameters.RemoveAt(0);

		applyAI(aiList[0], durations[0], parameters[0]);

		performedAI++;
	}

	//! 다음 ai 선정 알고리즘
	private void selectNextAI()
	{
		// 시간이 지날수록 집에 들어갈 확률이 올라감.
		float	goHomeProbability	=	((float)performedAI / (5f + (float)extraversion));
		// Chance grows with each performed AI. For example, 6 performed AIs with extraversion 7
		// give 6/12 = 0.5, and once performedAI reaches 5 + extraversion the chance reaches 1.
		if (Random.Range(0.0f, 1.0f) < goHomeProbability)
		{
			addAI("AIgoHome");

			return;
		}

		// 외향성에 비례하여 가장 친한곳, 친하지 않은 곳 순으로 갈 확률 가중치를 계산한다.
		var	progross	=	new float[3];
		// Cumulative thresholds: progross[0] = 0.08 × extraversion, and the remainder splits
		// evenly, so extraversion 5 gives 0.4, 0.7 and 1.0. The first threshold above the roll
		// picks the index. A roll of exactly 1 exceeds none of them and keeps index 0.
		progross[0]	=	(0.1f * extraversion) * 0.8f;
		progross[1]	=	(1f - progross[0]) / 2f + progross[0];
		progross[2]	=	(1f - progross[0]) / 2f + progross[1];

		// 최종적인 결과를 도출한다
		int	index	=	0;
		float	random	=	Random.Range(0f, 1f);
		for (int i = 0; i < 3; ++i)
		{
			if (progross[i] > random)
			{
				index = i;
				break;
			}
		}


		// Indices 0 and 1 both queue AIgoFavorate and differ only in the boolean parameter; index
		// 2 queues AIgoSocial.
		switch (index)
		{
		case 0: addAI("AIgoFavorate", param:false); break;
		case 1: addAI("AIgoFavorate", param:true);  break;
		case 2: addAI("AIgoSocial");       break;
		}
	}

	//! ai 적용.
	private void applyAI(string aiName, float duration, params object[] param)
	{
		// Destroy takes effect at the end of the frame, so the old AIs and the new one coexist
		// briefly before only the new one remains.
		AIbase[]	aiScripts = gameObject.GetComponents<AIbase>();
		foreach (AIbase ai in aiScripts)
			Destroy(ai);
			

		// aiName must be a type name that System.Type.GetType resolves to an AIbase subclass.
		AIbase	newAI = gameObject.AddComponent(System.Type.GetType(aiName)) as AIbase;

		newAI.begin(duration, param);
	}


	
	public void updateMoods()
	{
		// Takes the angle of (disgust, tension) in degrees, from -180 to 180, and splits it into
		// eight 45-degree sectors. For example, disgust 1 and tension 1 give 45°, which is angry.
		// An angle of exactly -22.5 matches no branch, so currentMood stays unchanged.
		float degree = Mathf.Atan2(tensionLevel, disgustLevel)/Mathf.PI * 180;

		if (157.5f < degree || degree <= -157.5f)
			currentMood = MoodType.likeable;
		else if (-157.5f < degree && degree <=  -112.5f)
			currentMood = MoodType.fulfilled;
		else if (-112.5f < degree && degree <=   -67.5f)
			currentMood = MoodType.calm;
		else if (-67.5f  < degree && degree <   -22.5f)
			currentMood = MoodType.sad;
		else if (-22.5f  < degree && degree <=    22.5f)
			currentMood = MoodType.disgust;
		else if (22.5f   < degree && degree <=    67.5f)
			currentMood = MoodType.angry;
		else if (67.5f   < degree && degree <=   112.5f)
			currentMood = MoodType.surprise;
		else if (112.5f  < degree && degree <=   157.5f)
			currentMood = MoodType.happy;
	}



	//! 현재 대화의 스트링을 획득한다.
	public string	getCurrentGossip()
	{
		string	returnValue;

		if (aiList.Count == 0)
			returnValue = getGossipGroup("none");
		else
		{
			string gossipGroupName = (GetComponent(aiList[0]) as AIbase).getGossipGroupName();
			returnValue = getGossipGroup(gossipGroupName);
		}

		// Advances the counter by 1 or 2 after each fetch, because the int overload of
		// Random.Range excludes its maximum.
		gossipCounter += Random.Range(1, 3);

		return returnValue;
	}

	public string	getGossipGroup(string gossipGroupName)
	{
		string[]		arr = dbManager.getGossipingGroup(gossipGroupName, gossipCounter);
		if (arr.Length == 0)
			return string.Empty;

		int k = 0;
		if (arr.Length > 1)
		{
			// Adds up to ±45° of jitter to the mood angle and matches it to the nearest of
			// arr.Length evenly spaced angles starting at -180. For example, 4 lines sit at -180,
			// -90, 0 and 90, and an angle of 10 picks index 2.
			float degree = 
				Mathf.Atan2(tensionLevel, disgustLevel)/Mathf.PI * 180 + Random.Range(-45.0f, 45.0f);
			float div = 360.0f / arr.Length;

			float prevDist = degreeDif(degree, -180);
			for (int i = 1; i < arr.Length; i++)
			{
				float dist = degreeDif(degree, -180 + i * div);
				if (dist < prevDist)
				{
					k = i;
					prevDist = dist;
				}
			}
		}

		// Entries are treated as format strings only when gossipParams is non-empty.
		if (gossipParams == null || gossipParams.Length == 0)
			return arr[k];
		else
			return string.Format(arr[k], gossipParams);
	}


	private float	degreeDif(float a, float b)
	{
		// Returns the shortest angular distance, from 0 to 180; for example, 170 and -170 give 340
		// % 360 = 340, which folds to 20.
		float	dif	=	Mathf.Abs(a - b) % 360;
		if (dif > 180)
			dif = 360 - dif;

		return dif;
	}

	public float	likeableLevel(EmotionTargetType target)
	{
		var	currentPoint	=	new Vector2(extraversion, neuroticism);
		float	distance	=	Vector2.Distance(emotionTargetProperties[(int)target], currentPoint);

		// Positive when the personality point lies within 5 units of the target point.
		return 5 - distance;
	}

	public static int normalSelect(int mean, float deviation, params int[] levels)
	{
		if (levels.Length == 0)
			return 0;

		// Three uniform draws in [-1, 1] sum to a rough bell curve over [-3, 3], scaled by
		// deviation and added to mean. The method returns the first index whose level is at least
		// the roll, or the last index if none is. For example, a roll of 4 against {3, 7, 9} gives
		// 1.
		int	roll = mean + Mathf.RoundToInt((Random.Range(-1f, 1f) +
			Random.Range(-1f, 1f) + Random.Range(-1f, 1f)) * deviation);

		for (int i = 0; i < levels.Length; i++)
			if (roll <= levels[i])
				return i;

		return levels.Length - 1;
	}

	public static float normalRoll(int neuroticism, float mean, float deviation, float minimum)
	{
		float	roll = Random.Range(-1f, 1f) + Random.Range(-1f, 1f) + Random.Range(-1f, 1f);

		// Neuroticism shifts the mean, and the result is clamped from below at minimum.
		float	result	=	(mean + neuroticism) + roll * deviation;
		if (result < minimum)
			result = minimum;

		return result;
	}

	public static bool normalTossing(int mean, float deviation, int threshold)
	{
		float	roll = Random.Range(-1f, 1f) + Random.Range(-1f, 1f) + Random.Range(-1f, 1f);

		// mean is on a 0-10 scale and the result divided by 10 acts as a probability, so mean 5
		// with a zero roll gives 50%.
		float	result	=	(mean + roll * deviation) / 10.0f;
		if (Random.Range(0f, 1f) < result)
			return true;

		return false;
	}

	public static int selectFromWeights(int[] weights)
	{
		if (weights.Length == 0)
			return 0;

		// Builds running totals. A roll in [0, counter) lands in the first bucket whose total
		// exceeds it; for example, weights {2, 0, 3} give totals {2, 2, 5}, and a roll of 2 picks
		// index 2. Zero weights are therefore never chosen when all weights are nonnegative.
		int[]	summation	=	new int[weights.Length];
		int		counter	=	0;
		for (int i = 0; i < weights.Length; ++i)
		{
			counter += weights[i];
			summation[i] = counter;
		}

		if (counter == 0)
			return 0;

		int		random	=	Random.Range(0, counter);
		int		index	=	0;
		for (; index < summation.Length; ++index)
		{
			if (random < summation[index])
				break;
		}

		return index;
	}

	public static float potentialWalk(float x, float anchor, float min, float max)
	{
		float	distance	=	Mathf.Abs(x - anchor);
		// potential is the chance of stepping toward the anchor: 0.5 at the anchor, 0.6 at
		// distance 1 and 0.8 at distance 9. Otherwise the step goes away from the anchor, scaled
		// by 0.8.
		float	potential	=	Mathf.Sqrt(distance) / 10 + 0.5f;

		float	sign	=	x > anchor ? -1 : 1;
		if (Random.Range(0f, 1f) > potential)
			sign *= -0.8f;

		return Random.Range(min, max) * sign;
	}
}

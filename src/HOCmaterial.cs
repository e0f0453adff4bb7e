using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The materials the house of chiefs' construction asks for, with how much of each the tribe
/// must hold; uncollected lists those it still lacks.
/// </summary>
public class HOCmaterial : MonoBehaviour
{
	public enum Type
	{
		wood,
		stone,
	}

	/// <summary>
	/// Amount needed of each Type, in the enum's order.
	/// </summary>
	public int[] required = new int[] { 0, 0 };

	public List<Type> uncollected
	{
		get
		{
			TribalInfoObject tribe = DatabaseManager.getRuntime().tribeInfo;
			List<Type> list = new List<Type>();
			if (tribe.wood < needed(Type.wood)) list.Add(Type.wood);
			if (tribe.stone < needed(Type.stone)) list.Add(Type.stone);
			return list;
		}
	}

	int needed(Type type)
	{
		int i = (int)type;
		return i < required.Length ? required[i] : 0;
	}
}

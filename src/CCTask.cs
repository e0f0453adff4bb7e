/*
 * Keeps named, inspector-edited schedules, each a tree of Action data records. To run a schedule,
 * the code builds a live CCAction from the record by reflection, wraps it so its end is reported,
 * tags it and starts it through CocosAction on this GameObject. While the schedule runs, it is
 * tracked in runningActions under its name until it ends or is stopped. Unity cannot serialize the
 * children and parent links, so the serialization callbacks flatten each tree into allActions with
 * index links and rebuild it after loading.
 */
using UnityEngine; 
using System; 
using System.Collections.Generic; 
using System.Reflection; 

[AddComponentMenu("CocosAction/CCTask")]
public class CCTask : MonoBehaviour, ISerializationCallbackReceiver
{
	/// <summary>
	/// name is the key used by Run, Stop, IsRunning and the other lookups, and the first matching
	/// entry wins. tag is copied onto the built action, and allActions is the flattened copy of the
	/// action tree.
	/// </summary>
	[Serializable]
	public class Schedule{
		public bool isAutoRun;
		public string name;
		public int tag;
		public Action action;

		[HideInInspector]
		public List<Action> allActions;
	}

	/// <summary>
	/// A general data record for one action. The meaning of each typed array depends on the
	/// Create(Action) method of the class named by classType. For example, CCActionTween reads
	/// strings[0] as the message name and floats[0..1] as from and to.
	/// </summary>
	[Serializable]
	public class Action
	{
		public string classType;

		[NonSerialized]
		public List<Action> children;
		public List<int> childrenIndexList;
		[NonSerialized]
		public Action parent;

		public float duration;

		public GameObject target;
		public CCCoordinate coord;

		public Vector3[] vectors;
		public Color[] colors;
		public int[] integers;
		public float[] floats;
		public bool[] bools;
		public string[] strings;
		public GameObject[] gameObjects;
		public UnityEngine.Object[] objects;

		/// <summary>
		/// Returns the stored array resized to length and keeps the overlapping prefix. The resized
		/// array replaces the field, so asking for 2 when 3 are stored drops the third element for
		/// good. New slots hold zero vectors.
		/// </summary>
		public Vector3[] getVector3(int length)
		{
			if (vectors == null) vectors = new Vector3[length];
			if (vectors.Length != length)
			{
				Vector3[] newStore = new Vector3[length];
				for (int i=0; i<UnityEngine.Mathf.Min(vectors.Length, newStore.Length); ++i)
				{
					newStore[i] = vectors[i];
				}

				vectors = newStore;
			}

			return vectors;
		}

		public Color[] getColor(int length)
		{
			if (colors == null)
			{
				colors = new Color[length];
				for (int i=0; i<colors.Length; ++i)
				{
					colors[i] = Color.white;
				}
			}

			if (colors.Length != length)
			{
				Color[] newStore = new Color[length];
				for (int i=0; i<UnityEngine.Mathf.Min(colors.Length, newStore.Length); ++i)
				{
					newStore[i] = colors[i];
				}
				// New slots are filled with white rather than the default transparent black. When
				// the array shrinks, the start index is at or past the new length, so this loop
				// does nothing.
				for (int i=colors.Length; i<newStore.Length; ++i)
				{
					newStore[i] = Color.white;
				}

				colors = newStore;
			}

			return colors;
		}

		public int[] getInt(int length)
		{
			if (integers == null) integers = new int[length];
			if (integers.Length != length)
			{
				int[] newStore = new int[length];
				for (int i=0; i<UnityEngine.Mathf.Min(integers.Length, newStore.Length); ++i)
				{
					newStore[i] = integers[i];
				}

				integers = newStore;
			}

			return integers;
		}

		public float[] getFloat(int length)
		{
			if (floats == null) floats = new float[length];
			if (floats.Length != length)
			{
				float[] newStore = new float[length];
				for (int i=0; i<UnityEngine.Mathf.Min(floats.Length, newStore.Length); ++i)
				{
					newStore[i] = floats[i];
				}

				floats = newStore;
			}

			return floats;
		}

		public bool[] getBool(int length)
		{
			if (bools == null) bools = new bool[length];
			if (bools.Length != length)
			{
				bool[] newStore = new bool[length];
				for (int i=0; i<UnityEngine.Mathf.Min(bools.Length, newStore.Length); ++i)
				{
					newStore[i] = bools[i];
				}

				bools = newStore;
			}

			return bools;
		}

		public string[] getString(int length)
		{
			if (strings == null) strings = new string[length];
			if (strings.Length != length)
			{
				string[] newStore = new string[length];
				for (int i=0; i<UnityEngine.Mathf.Min(strings.Length, newStore.Length); ++i)
				{
					newStore[i] = strings[i];
				}

				strings = newStore;
			}

			return strings;
		}

		public GameObject[] getGameObject(int length)
		{
			if (gameObjects == null) gameObjects = new GameObject[length];
			if (gameObjects.Length != length)
			{
				GameObject[] newStore = new GameObject[length];
				for (int i=0; i<UnityEngine.Mathf.Min(gameObjects.Length, newStore.Length); ++i)
				{
					newStore[i] = gameObjects[i];
				}

				gameObjects = newStore;
			}

			return gameObjects;
		}

		public UnityEngine.Object[] getObject(int length)
		{
			if (objects == null) objects = new UnityEngine.Object[length];
			if (objects.Length != length)
			{
				UnityEngine.Object[] newStore = new UnityEngine.Object[length];
				for (int i=0; i<UnityEngine.Mathf.Min(objects.Length, newStore.Length); ++i)
				{
					newStore[i] = objects[i];
				}

				objects = newStore;
			}

			return objects;
		}
	}

	public delegate void ScheduleEndCallback(string scheduleName);

	public Schedule[] schedules;

	/// <summary>
	/// Created on first run. It maps schedule names to the wrapped action that is running, and an
	/// entry is removed by Stop, StopAll or the end callback.
	/// </summary>
	Dictionary<string, CCAction> runningActions;

	/// <summary>
	/// Auto-run schedules start with no listener and no callback, so only runningActions learns of
	/// their end.
	/// </summary>
	void Start()
	{
		for (int i=0; i<schedules.Length; ++i)
		{
			if (schedules[i].isAutoRun)
				runAction(schedules[i].name, schedules[i].tag, Create(schedules[i].action), null, null, null);
		}
	}

	public void Run(string scheduleName)
	{
		Run(scheduleName, null, null);
	}
	/// <summary>
	/// At the end of the schedule, listener gets SendMessage(callback, scheduleName). An unknown
	/// name starts nothing.
	/// </summary>
	public void Run(string scheduleName, GameObject listener, string callback)
	{
		for (int i=0; i<schedules.Length; ++i)
		{
			if (scheduleName == schedules[i].name)
			{
				runAction(scheduleName, schedules[i].tag, CCTask.Create(schedules[i].action), listener, callback, null);
				break;
			}
		}
	}
	public void Run(string scheduleName, ScheduleEndCallback callback)
	{
		for (int i=0; i<schedules.Length; ++i)
		{
			if (scheduleName == schedules[i].name)
			{
				runAction(scheduleName, schedules[i].tag, CCTask.Create(schedules[i].action), null, null, callback);
				break;
			}
		}
	}

	public bool IsRunning(string scheduleName)
	{
		return runningActions != null && runningActions.ContainsKey(scheduleName);
	}
	public bool IsAnyRunning()
	{
		return runningActions != null && runningActions.Count > 0;
	}

	/// <summary>
	/// The entry is removed here, so onActionRunEnd will find nothing for this name and will not
	/// notify the listener or the delegate.
	/// </summary>
	public void Stop(string scheduleName)
	{
		if (runningActions == null || !runningActions.ContainsKey(scheduleName)) return;

		CocosAction.StopAction(gameObject, runningActions[scheduleName]);
		runningActions.Remove(scheduleName);
	} 
	public void StopAll()
	{
		if (runningActions == null) return;

		// Stops every action that CocosAction holds for this GameObject, including actions that
		// were not started by this task.
		CocosAction.StopAllActions(gameObject);
		runningActions.Clear();
	}

	/// <summary>
	/// Returns the root record's duration field, or 0 for an unknown name.
	/// </summary>
	public float GetDuration(string scheduleName)
	{
		for (int i=0; i<schedules.Length; ++i)
		{
			if (scheduleName == schedules[i].name)
			{
				return schedules[i].action.duration;
			}
		}

		return 0;
	}
	public void SetAutoRun(string scheduleName, bool isAutoRun)
	{
		for (int i=0; i<schedules.Length; ++i)
		{
			if (scheduleName == schedules[i].name)
			{
				schedules[i].isAutoRun = isAutoRun;
				return;
			}
		}
	}

	/// <summary>
	/// Finds the type named by classType in the assembly that holds CCAction and invokes its public
	/// static Create(Action). If no such type exists, GetType returns null and GetMethod throws. If
	/// the method returns something other than a CCAction, the result is null.
	/// </summary>
	public static CCAction Create(Action actionData)
	{
		Type type = typeof(CCAction).Assembly.GetType(actionData.classType);
		MethodInfo mi = type.GetMethod("Create", new Type[]{ typeof(Action) });
		return mi.Invoke(null, new object[] { actionData }) as CCAction;
	}
 
	/// <summary>
	/// Every action except CCRepeatForever is wrapped in a sequence that ends with onActionRunEnd.
	/// A repeat-forever action stays in runningActions until it is stopped.
	/// </summary>
	void runAction(string name, int tag, CCAction action, GameObject listener, string callback, ScheduleEndCallback callbackDelegate)
	{
		if (runningActions == null) runningActions = new Dictionary<string, CCAction>();

		if (!(action is CCRepeatForever))
		{
			action = CCSequence.Create((CCFiniteTimeAction)action, CCCallFunc.Create(onActionRunEnd, new object[] { name, listener, callback, callbackDelegate }));
		}
		// The tag goes on the outer wrapper, so tag lookups in CocosAction find the sequence, not
		// the inner action.
		action.tag = tag;

		// Dictionary.Add throws when the name is already present, so a schedule still running
		// under the same name cannot be started again until it ends or is stopped.
		runningActions.Add(name, action);

		CocosAction.RunAction(gameObject, action);
	}
	/// <summary>
	/// The array order matches the one built in runAction. Both the listener and the delegate may
	/// be notified, and the entry is removed before either is called.
	/// </summary>
	void onActionRunEnd(object passingParam)
	{
		object[] args = (object[])passingParam;
		string scheduleName = (string)args[0];
		GameObject listener = (GameObject)args[1];
		string callback = (string)args[2];
		ScheduleEndCallback callbackDelegate = (ScheduleEndCallback)args[3];
		CCAction action = runningActions.ContainsKey(scheduleName) ? runningActions[scheduleName] : null;
		if (action == null) return;

		runningActions.Remove(scheduleName);
		if (listener != null)
		{
			listener.SendMessage(callback, scheduleName, SendMessageOptions.DontRequireReceiver);
		}
		if (callbackDelegate != null) callbackDelegate(scheduleName);
	}

	/// <summary>
	/// For each schedule, the tree is flattened in pre-order, so the root always sits at index 0.
	/// </summary>
	public void OnBeforeSerialize() // store data to Lists
	{
		if (schedules == null) return;
		for (int i=0; i<schedules.Length; ++i)
		{
			if (schedules[i].allActions == null) schedules[i].allActions = new List<Action>();

			schedules[i].allActions.Clear();

			addToSerialized(schedules[i].action, schedules[i].allActions);
		}
	}
	/// <summary>
	/// Returns the index of actionData, and each child's returned index is stored in its parent.
	/// Example: a root with children A (which has child C) and B gives the list [root, A, C, B],
	/// root's indices [1, 3] and A's indices [2].
	/// </summary>
	int addToSerialized(Action actionData, List<Action> allActions)
	{
		int index = allActions.Count;
		allActions.Add(actionData);

		if (actionData.children != null)
		{
			if (actionData.childrenIndexList == null) actionData.childrenIndexList = new List<int>();

			actionData.childrenIndexList.Clear();

			for (int i=0; i<actionData.children.Count; ++i)
			{
				actionData.childrenIndexList.Add(addToSerialized(actionData.children[i], allActions));
			}
		}

		return index;
	}
	/// <summary>
	/// Schedules with an empty flattened list keep whatever action Unity deserialized directly.
	/// </summary>
	public void OnAfterDeserialize() // recover actions from Lists
	{
		if (schedules == null) return;
		for (int i=0; i<schedules.Length; ++i)
		{
			if (schedules[i].allActions == null || schedules[i].allActions.Count == 0) continue;
			schedules[i].action = readFromSerialized(schedules[i].allActions, 0, null);
		}
	}
	/// <summary>
	/// Reuses the records from the list itself and rebuilds their children lists and parent links
	/// recursively, starting at the given index.
	/// </summary>
	Action readFromSerialized(List<Action> allActions, int index, Action parent)
	{ 
		Action actionData = allActions[index];

		if (actionData.childrenIndexList != null)
		{
			actionData.children = new List<Action>();
			for (int i=0; i<actionData.childrenIndexList.Count; ++i)
			{
				actionData.children.Add(readFromSerialized(allActions, actionData.childrenIndexList[i], actionData));
			}
		}

		actionData.parent = parent;
		return actionData;
	}
}

/*
 * Holds database commands sorted by priority, highest value first. It lets callers pick the next
 * waiting command, count running ones and drop finished ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommandQueue
{
	List<DBCommandBase> queue = new List<DBCommandBase>();

	public void push(DBCommandBase cmd)
	{
		// Inserts before the first command whose priority is not higher. For example, [200,100]
		// plus a new 100 gives [200,new,100].
		int res = queue.FindIndex(x => x.priority <= cmd.priority);
		if (res == -1) {
			queue.Add(cmd);
		} else {
			queue.Insert(res, cmd);
		}
	}

	public void clear()
	{
		queue.Clear();
	}

	public DBCommandBase firstWaitingCommand()
	{
		if (queue.Count == 0) {
			return null;
		}
		// Returns the last waiting entry: the lowest priority value, and the oldest among equal
		// values.
		return queue.FindLast(x => x.executing == DBCommandBase.Status.waiting);
	}

	public void clearCompletedCommand()
	{
		if (queue.Count == 0) {
			return;
		}
		queue.RemoveAll(x => x.executing == DBCommandBase.Status.completed);
	}
    
	public int countExecutingCommand()
	{
		if (queue.Count == 0) {
			return 0;
		}
		return queue.FindAll(x => x.executing == DBCommandBase.Status.executing).Count;
	}
}

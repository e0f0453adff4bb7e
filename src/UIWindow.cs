/*
 * Base class for dialogs opened with arbitrary arguments, plus a holder that pairs a target dialog
 * with those arguments.
 */
using UnityEngine;

[RequireComponent(typeof(UIEventListener))]
public abstract class DialogEntries : MonoBehaviour {
	public const int DEFAULT = -1;
	public abstract void open(params object[] param);
}

public class WindowParam {
	public object targetDialog;
	public object[] param = new object[]{};

	/// <summary>
	/// Stores the arguments only when the target is a DialogEntries. Otherwise targetDialog stays
	/// null and param stays an empty array.
	/// </summary>
	public WindowParam(object targetDialog, params object[] param) {
		if(targetDialog is DialogEntries){
			this.targetDialog = targetDialog;
			this.param = param;
		}
	}

	/// <summary>
	/// Shares the same param array as other instead of copying it.
	/// </summary>
	public WindowParam(WindowParam other) {
		this.targetDialog = other.targetDialog;
		this.param = other.param;
	}
}

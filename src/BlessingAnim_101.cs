/*
 * Blessing effect shown at full opacity at once: it skips the base fade-in and does not store the
 * manager.
 */
using UnityEngine;

public class BlessingAnim_101 : BlessingAnim {
	public override void initialize (TribalManager tribalManager){
		alpha = 1.0f;
	}
}

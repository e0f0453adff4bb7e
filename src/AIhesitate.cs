/*
 * Behaves exactly as AIidle; only its class, and so type, differs.
 */
using UnityEngine;

public class AIhesitate : AIidle {

	public AIhesitate() {

	}

}

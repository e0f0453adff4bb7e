using UnityEngine;

namespace TransitionEffect {
	/// <summary>
	/// Breaks the picture into blocks that grow with amount.
	/// </summary>
	public class Mosaic : Base {
	}
}

using UnityEngine;

namespace TransitionEffect {
	/// <summary>
	/// Darkens the picture to black as amount grows.
	/// </summary>
	public class Fade : Base {
	}
}

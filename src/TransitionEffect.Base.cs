using UnityEngine;

namespace TransitionEffect {
	/// <summary>
	/// A screen transition on the camera, from none (amount 0) to full (amount 1).
	/// </summary>
	public abstract class Base : MonoBehaviour {

		private float _amount;

		/// <summary>
		/// Kept within 0 to 1.
		/// </summary>
		public float amount {
			get { return _amount; }
			set { _amount = Mathf.Clamp01(value); }
		}
	}
}

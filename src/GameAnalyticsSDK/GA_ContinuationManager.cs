using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK {
	/// <summary>
	/// Simple, lightweight continuation manager.
	/// </summary>
	public static class GA_ContinuationManager {

		/// <summary>
		/// Editor coroutine helper class.
		/// </summary>
		private class EditorCoroutine {
			/// <summary>
			/// Gets the routine to execute.
			/// </summary>
			public IEnumerator Routine { get; private set; }
			/// <summary>
			/// Gets the condition to test for whether the routine is done.
			/// </summary>
			public System.Func<bool> Done { get; private set; }
			/// <summary>
			/// Gets the continuation to invoke.
			/// </summary>
			public System.Action ContinueWith { get; private set; }

			/// <summary>
			/// Initializes a new instance of the <see cref="EditorCoroutine"/> class.
			/// </summary>
			/// <param name="routine">Routine to execute.</param>
			/// <param name="done">Test for completion.</param>
			public EditorCoroutine(IEnumerator routine, System.Func<bool> done) {
				// ContinueWith is not set here, so it is null after construction; its setter is
				// private to this class.
				Routine = routine;
				Done = done;
			}
		}
	}
}

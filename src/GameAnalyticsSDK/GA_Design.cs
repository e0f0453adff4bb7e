using GameAnalyticsSDK.MiniJSON;

namespace GameAnalyticsSDK {
	public static class GA_Design {

		/// <summary>
		/// Creates a design event with the given eventName (e.g. "Gold:BlackKeySpawns") and eventValue (e.g. 11234).
		/// Recommendation: use an event not less than once per session, but not more than ten times per session.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="eventValue">Event value.</param>
		public static void NewEvent(string eventName, float eventValue) {
			CreateNewEvent(eventName, eventValue);
		}
		/// <summary>
		/// Creates a design event with the given eventName (e.g. "Currency:Type1:ShopTab2:ItemName3").
		/// Recommendation: use an event not less than once per session, but not more than ten times per session.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		public static void NewEvent(string eventName) {
			CreateNewEvent(eventName);
		}

		/// <summary>
		/// A null eventValue selects the wrapper call without a value, so a value-less event is
		/// never sent as 0.
		/// </summary>
		static void CreateNewEvent(string eventName, float? eventValue = null) {
			if (eventValue.HasValue) {
				GA_Wrapper.AddDesignEvent(eventName, eventValue.Value);
			}
			else {
				GA_Wrapper.AddDesignEvent(eventName);
			}
		}
	}
}

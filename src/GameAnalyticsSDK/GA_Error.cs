using GameAnalyticsSDK.MiniJSON;

namespace GameAnalyticsSDK {
	public static class GA_Error {

		/// <summary>
		/// The values run from 1 for debug to 5 for critical, and the enum is handed to GA_Wrapper
		/// as is.
		/// </summary>
		public enum GAErrorSeverity {
			GAErrorSeverityDebug = 1,
			GAErrorSeverityInfo = 2,
			GAErrorSeverityWarning = 3,
			GAErrorSeverityError = 4,
			GAErrorSeverityCritical = 5
		}


		/// <summary>
		/// Creates an error event with the given severity and message.
		/// Example of severities include: debug, info, warning, error, critical
		/// </summary>
		/// <param name="severity">Severity.</param>
		/// <param name="message">Message.</param>
		public static void NewEvent(GAErrorSeverity severity, string message) {
			CreateNewEvent(severity, message);
		}

		static void CreateNewEvent(GAErrorSeverity severity, string message) {
			GA_Wrapper.AddErrorEvent(severity, message);
		}
	}
}

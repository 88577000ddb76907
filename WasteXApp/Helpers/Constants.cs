using System;

namespace WasteXApp.Helpers {
	/// <summary>
	/// Constants with values depending on the platform
	/// </summary>
	public static class Constants {

		#region Default constants

		/** Crashes and analytics of HockeyApp */
		public static string HOCKEYAPP_APP_ID = "YOUR_HOCKEYAPP_APP_ID";

		/** Response from configuration server when no new configurations */
		public const string NO_NEW_CONFIG = "no";
		/** Response from configuration server when there's a new configuration */
		public const string NEW_CONFIG = "yes";

		/** The default distance radius from the measurement point where containers are searched for to be listed (in meters)*/
		public const int DEFAULT_CONTAINER_SEARCH_RADIUS = 100;

		/** The maximum distance for containers search */
		public const int MAX_CONTAINER_SEARCH_RADIUS = 1000;

		/// <summary>
		/// Day comes before month, and hours run 0 to 23 with no AM/PM marker.
		/// </summary>
		public const string DATE_TIME_FORMAT = "dd-MM-yyyy HH:mm:ss";

		public const int MAX_NUMBER_IMAGES = 8;

		/// <summary>
		/// Members get integer values in declaration order, starting with BUILDING as 0. Reordering
		/// them changes any value stored or compared as a number.
		/// </summary>
		public enum ContainingObjectType {
			BUILDING, BOX, CONTAINER, ACCEPTOR
		}

		public enum ControlType {
			NUMBER_AND_START_BUTTON, 
			NUMBER_ONLY, 
			INDICATORS
		}

		public enum Action {
			LIST, MAP
		}
		/// <summary>
		/// Appending new members at the end keeps the integer values of the existing ones.
		/// </summary>
		public enum ContainingIndicators {
			OK,
			NEW_REQUEST,
			NEW_REQUEST_WITH_ENOUGH_INDICATORS,
			NO_INDICATORS
		}

		/** Normal container weights have at least this number value */
		public const double MIN_CONTAINER_WEIGHT_VALUE = 10;

		/** Read ttf file path inside the platform project in Xamarin. The ttf files are to be stored inside Assets folder in Android project and Resources folder in iOS project */
		public const string BARCODE_FONT = "FISCDP90.TTF";

		#endregion
	}
}

/*
 * Holds customer-wide constants: the package identifier and the primary colour that Customer reads
 * on every access.
 */
using Xamarin.Forms;

namespace WasteXApp.Shared
{
	public abstract class SharedCustomerBase
	{
		public const string PackageName = "com.gemosgmbh.muellman";
		protected SharedCustomerBase() { }

		public static Color PrimaryColor = Color.FromHex("#1e6471");
	}
}

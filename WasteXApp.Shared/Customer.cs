/*
 * Exposes the shared brand primary colour through the ICustomer service.
 */
using Xamarin.Forms;

using WasteXApp.Services;

namespace WasteXApp.Shared
{
	public class Customer : ICustomer
	{
		public Color PrimaryColor { get { return SharedCustomerBase.PrimaryColor; } }
	}
}

/*
 * Registers the shared resource helper and customer implementations with DependencyService, so
 * later lookups of those interfaces resolve to them.
 */
using Xamarin.Forms;

using WasteXApp.Helper;
using WasteXApp.Services;

using WasteXApp.Shared.Helper;

namespace WasteXApp.Shared
{
	public static class SharedCustomerAppConfig
	{
		public static void RegisterServices()
		{
			DependencyService.Register<IResourcesHelper, ResourcesHelper>();
			DependencyService.Register<ICustomer, Customer>();
		}
	}
}

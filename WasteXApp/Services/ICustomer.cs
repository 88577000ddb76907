/*
 * Exposes the customer's primary color as a Xamarin.Forms Color.
 */
using Xamarin.Forms;

namespace WasteXApp.Services
{
    public interface ICustomer
    {
        Color PrimaryColor { get; }
    }
}

/*
 * Supplies screen metrics and an emulator check for the shared device-information base on Android.
 * Screen values come from the application context's current display metrics, as raw pixels and
 * density factors, and are read on each access.
 */
using System;
using Android.App;
using Android.OS;
using WasteXApp.Services;

namespace AndroidClassLibrary.Services
{
    public class AndroidDeviceInformation : DeviceInformationBase
    {
        public override int ScreenWidth
        {
            get
            {
                return Application.Context.Resources.DisplayMetrics.WidthPixels;
            }
        }

        public override int ScreenHeight
        {
            get
            {
                return Application.Context.Resources.DisplayMetrics.HeightPixels;
            }
        }

        public override double ScreenDensity
        {
            get
            {
                return Application.Context.Resources.DisplayMetrics.Density;
            }
        }

        /// <summary>
        /// Includes the user's font scale, so it equals ScreenDensity when font size is at its
        /// default.
        /// </summary>
        public override double ScreenScaledDensity
        {
            get
            {
                return Application.Context.Resources.DisplayMetrics.ScaledDensity;
            }
        }

        public override bool IsVirtualDevice
        {
            get
            {
                // Returns true if any of these build-property patterns common to emulator images
                // matches. A real device whose properties match one of them also counts as
                // virtual.
                return Build.Fingerprint.StartsWith("generic", StringComparison.InvariantCulture)
                    || Build.Fingerprint.StartsWith("unknown", StringComparison.InvariantCulture)
                    || Build.Model.Contains("google_sdk")
                    || Build.Model.Contains("Emulator")
                    || Build.Model.Contains("Android SDK built for x86")
                    || Build.Manufacturer.Contains("Genymotion")
                    || Build.Manufacturer.Contains("VS Emulator")
                    || (Build.Brand.StartsWith("generic", StringComparison.InvariantCulture) && Build.Device.StartsWith("generic", StringComparison.InvariantCulture))
                    || Build.Product.Equals("google_sdk", StringComparison.InvariantCulture);
            }
        }
    }
}

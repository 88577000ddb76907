/*
 * Describes the screen and whether the device is virtual. DeviceInformationBase leaves every value
 * to subclasses except the font factor, which it derives from the two densities.
 */
namespace WasteXApp.Services
{
    public interface IDeviceInformation
    {
        int ScreenWidth { get; }
        int ScreenHeight { get; }
        double ScreenDensity { get; }
        double ScreenScaledDensity { get; }
        /// <summary>
        /// The user's font scale: ScreenScaledDensity / ScreenDensity.
        /// </summary>
        double ScreenScaledDensityFactor { get; }
        bool IsVirtualDevice { get; }
    }

    public abstract class DeviceInformationBase : IDeviceInformation
    {
        public abstract int ScreenWidth { get; }
        public abstract int ScreenHeight { get; }
        public abstract double ScreenDensity { get; }
        public abstract double ScreenScaledDensity { get; }
        /// <summary>
        /// E.g. 3.15 / 2.625 = 1.2 for a font 20% larger; a zero ScreenDensity gives infinity or
        /// NaN, not an exception.
        /// </summary>
        public double ScreenScaledDensityFactor => ScreenScaledDensity / ScreenDensity;
        public abstract bool IsVirtualDevice { get; }
    }
}

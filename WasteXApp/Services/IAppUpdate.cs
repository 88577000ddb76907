using System;

namespace WasteXApp.Services
{
    /// <summary>
    /// One upgrade step, found by AppUpdate through its AppUpdateAttribute.
    /// </summary>
    public interface IAppUpdate
    {
        bool Update(int lastVersionCode, int currentVersionCode);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AppUpdateAttribute : Attribute
    {
        public AppUpdateAttribute(int versionCode)
        {
            VersionCode = versionCode;
        }

        public int VersionCode { get; }
    }
}

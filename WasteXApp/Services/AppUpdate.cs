/*
 * Migrates stored app state when the installed version code changes. ApplyAll compares the version
 * code saved in local storage with the one the platform reports. If it rose, every public type in
 * the loaded assemblies that carries AppUpdateAttribute and implements IAppUpdate is run in
 * ascending attribute order, but only when its code lies after the old version and up to the new
 * one. On success the new code is stored; on a downgrade or any failed step, storage is cleared
 * and the failure flag is set.
 */
using System;
using System.Linq;
using System.Reflection;
using WasteXApp.Helper;
using Xamarin.Forms;

namespace WasteXApp.Services
{
    public static class AppUpdate
    {
        static readonly object SyncLock = new object();

        public static bool ApplyAll()
        {
            // Serialises concurrent calls so that two migrations never interleave on the same
            // storage.
            lock (SyncLock)
            {
                var lastVersionCode = App.Instance.LocalStorage.CurrentAppVersionCode;
                var currentVersionCode = DependencyService.Get<IAppInformation>().VersionCode;

                if (lastVersionCode == currentVersionCode)
                    return true;

                if (lastVersionCode < currentVersionCode && ApplyUpdateClasses(currentVersionCode, lastVersionCode))
                {
                    App.Instance.LocalStorage.CurrentAppVersionCode = currentVersionCode;

                    App.Instance.LocalStorage.Commit();

                    return true;
                }

                // Reached on a downgrade or when any update step returns false.
                App.Instance.LocalStorage.Clear();

                App.Instance.LocalStorage.LastAppUpdateFailed = true;

                App.Instance.LocalStorage.Commit();

                return false;
            }
        }

        static bool ApplyUpdateClasses(int currentVersionCode, int lastVersionCode)
        {
            // All stops at the first update returning false, so later updates are skipped.
            return GetUpdateClasses().All(t => ApplyUpdateClass(currentVersionCode, lastVersionCode, t));
        }

        static TypeInfo[] GetUpdateClasses()
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.DefinedTypes)
                .Where(t => GetAppUpdateAttribute(t) != null && t.ImplementedInterfaces.Contains(typeof(IAppUpdate)) && t.IsPublic)
                .OrderBy(GetAppUpdateAttributeToVersionCode).ToArray();
        }

        static bool ApplyUpdateClass(int currentVersionCode, int lastVersionCode, TypeInfo updateClass)
        {
            var versionCode = GetAppUpdateAttributeToVersionCode(updateClass);

            // With last 3 and current 5, types tagged 4 and 5 run, while types tagged 3 or 6 are
            // skipped.
            if (versionCode <= currentVersionCode && versionCode > lastVersionCode)
            {
                // Requires a public parameterless constructor, or creation throws.
                var instance = (IAppUpdate)Activator.CreateInstance(updateClass.AsType());
                if (!instance.Update(lastVersionCode, currentVersionCode))
                    return false;
            }

            return true;
        }

        private static int GetAppUpdateAttributeToVersionCode(TypeInfo t)
        {
            // The attribute's first constructor argument must be an int, or the cast throws.
            return (int)GetAppUpdateAttribute(t).ConstructorArguments.First().Value;
        }

        private static CustomAttributeData GetAppUpdateAttribute(TypeInfo typeInfo)
        {
            return typeInfo.CustomAttributes.FirstOrDefault(a => a.AttributeType == typeof(AppUpdateAttribute));
        }
    }
}

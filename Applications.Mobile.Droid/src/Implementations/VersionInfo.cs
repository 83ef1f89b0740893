/*
 * Reads the installed app's version details from the Android package manager for the running
 * package, and registers itself as the Forms dependency behind the shared version interface.
 */
using System;

using Android.App;
using Android.Content.PM;

using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(Applications.Mobile.Droid.Implementations.VersionInfo))]

namespace Applications.Mobile.Droid.Implementations
{
    public class VersionInfo : BLL.IVersionInfo
    {
        /// <summary>
        /// Each property queries the package manager again; Name and Version both return the
        /// version name.
        /// </summary>
        public string Name => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, PackageInfoFlags.MetaData).VersionName;

        /// <summary>
        /// VersionCode is an integer, so Build is its decimal text; a version code of 42 yields
        /// "42".
        /// </summary>
        public string Build => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, PackageInfoFlags.MetaData).VersionCode.ToString();

        public string Version => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, PackageInfoFlags.MetaData).VersionName;
    }
}

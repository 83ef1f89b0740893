// Stand-in for Android.Content, Android.Content.PM and Android.Net (Mono.Android is not served
// here): intents, the context and the package manager, which reads the app's AndroidManifest.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;

namespace Android.Content
{
    public abstract class Context
    {
        public PackageManager PackageManager { get; } = new PackageManager();

        public string PackageName => (string)PackageManager.Manifest.Attribute("package");

        public void StartActivity(Intent intent) => AndroidSystem.StartActivity(intent);
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public class Intent
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraCc = "android.intent.extra.CC";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraHtmlText = "android.intent.extra.HTML_TEXT";

        private readonly Dictionary<string, string> extras = new Dictionary<string, string>();
        private ActivityFlags flags;
        private string type;

        /// <summary>
        /// The context is ignored. Android builds the component from the context's package and the
        /// given class.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent(string action, Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }

        public Net.Uri Data { get; }

        internal Type Component { get; set; }

        public Intent SetFlags(ActivityFlags flags)
        {
            this.flags = flags;
            return this;
        }

        public Intent SetType(string type)
        {
            this.type = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        /// <summary>
        /// The array is kept as one comma-joined string, unlike Android, which keeps a string array
        /// extra.
        /// </summary>
        public Intent PutExtra(string name, string[] value) => PutExtra(name, string.Join(", ", value));

        public override string ToString() =>
            $"intent {Action} {Data} type={type} flags={flags}" + string.Concat(extras.Select(e => $" {e.Key}={e.Value}"));
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple, SingleTask }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum PackageInfoFlags
    {
        MetaData = 0x80
    }

    public class PackageInfo
    {
        public string VersionName { get; set; }

        public int VersionCode { get; set; }
    }

    public class PackageManager
    {
        private static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        internal static readonly XElement Manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));

        /// <summary>
        /// Both arguments are ignored and the manifest is always read. Android throws
        /// NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo
        {
            VersionName = (string)Manifest.Attribute(android + "versionName"),
            VersionCode = (int)Manifest.Attribute(android + "versionCode")
        };
    }
}

namespace Android.Net
{
    public sealed class Uri
    {
        private readonly System.Uri uri;

        private Uri(System.Uri uri)
        {
            this.uri = uri;
        }

        /// <summary>
        /// System.Uri throws on a string it cannot parse, unlike Android's Uri.parse, which does
        /// not validate.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri(new System.Uri(uriString));

        public string Scheme => uri.Scheme;

        public string Authority => uri.Authority;

        /// <summary>
        /// The decoded query, without its '?', as Android's getQuery gives it.
        /// </summary>
        public string Query => uri.Query.Length == 0 ? null : System.Uri.UnescapeDataString(uri.Query.Substring(1));

        public override string ToString() => uri.OriginalString;
    }
}

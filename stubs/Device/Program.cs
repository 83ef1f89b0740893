// Stand-in for an Android device, as a console program: it starts the app's launcher activity as
// Android does, then reads typed lines. A URL is a link tapped in the WebView; "intent URL" is a
// VIEW intent that the system delivers to the activity whose IntentFilter takes its scheme.
using System;
using Android.App;
using Android.Content;
using Xamarin.Forms.Platform.Android;

AndroidSystem.Launch(typeof(Applications.Mobile.Droid.MainActivity).Assembly);

string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();

    if (line.StartsWith("intent "))
    {
        AndroidSystem.Deliver(new Intent(Intent.ActionView, Android.Net.Uri.Parse(line.Substring("intent ".Length).Trim())));
    }
    else if (line.Length > 0)
    {
        WebViewRenderer.Tap(line);
    }
}

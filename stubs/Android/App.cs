// Stand-in for Android's app model (Mono.Android is not served here): activities, their attributes,
// the application context, and the system's side of them: one main thread that runs the app's code,
// the start of activities and the delivery of intents.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool Exported { get; set; }
        public bool NoHistory { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public bool HardwareAccelerated { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string DataScheme { get; set; }
        public string[] Categories { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        protected internal virtual void OnCreate(Bundle savedInstanceState) {}

        public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState) => OnCreate(savedInstanceState);

        protected internal virtual void OnResume() {}

        protected internal virtual void OnNewIntent(Intent intent) {}

        /// <summary>
        /// The base method has an empty body in this stub, while Android's default OnBackPressed
        /// finishes the activity.
        /// </summary>
        public virtual void OnBackPressed() {}

        /// <summary>
        /// This stub returns true for every feature and ignores featureId, while Android returns
        /// whether the window supports the feature and throws if it is called after content has
        /// been added.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;
    }

    /// <summary>
    /// The system: it starts the app's activities and delivers intents to them on the main thread.
    /// </summary>
    public static class AndroidSystem
    {
        private static readonly MainThread main = new MainThread();
        private static readonly Dictionary<Type, Activity> running = new Dictionary<Type, Activity>();
        private static Assembly app;
        private static Activity foreground;

        internal static bool OnMainThread => SynchronizationContext.Current == main;

        /// <summary>
        /// Starts the app's MainLauncher activity in a new process and returns once an activity
        /// that stays in the history is in the foreground.
        /// </summary>
        public static Activity Launch(Assembly application)
        {
            app = application;
            foreground = null;
            Post(running.Clear);
            StartActivity(new Intent(Application.Context, app.GetTypes().Single(t => Attribute(t)?.MainLauncher == true)));

            lock (running)
            {
                while (foreground == null || Attribute(foreground.GetType()).NoHistory)
                {
                    if (!Monitor.Wait(running, TimeSpan.FromSeconds(30)))
                    {
                        throw new TimeoutException("No activity of the app came to the foreground.");
                    }
                }

                return foreground;
            }
        }

        /// <summary>
        /// Delivers an intent to the activity whose IntentFilter takes its action and scheme.
        /// </summary>
        public static void Deliver(Intent intent)
        {
            intent.Component = app.GetTypes().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>()
                .Any(f => f.Actions.Contains(intent.Action) && f.DataScheme == intent.Data?.Scheme));

            if (intent.Component == null)
            {
                Console.WriteLine($"No activity takes {intent}");
                return;
            }

            StartActivity(intent);
        }

        internal static void Post(Action action) => main.Post(_ => action(), null);

        internal static void StartActivity(Intent intent)
        {
            // An intent with no component is only printed here, while Android would resolve it
            // against the intent filters of the installed apps and start the match.
            if (intent.Component == null)
            {
                Console.WriteLine($"Started {intent}");
                return;
            }

            Post(() =>
            {
                var attribute = Attribute(intent.Component);

                // Only SingleTask reuses a running activity here; any other launch mode always
                // creates a new instance, while Android's SingleTop and SingleInstance can also
                // reuse one.
                if (attribute.LaunchMode == LaunchMode.SingleTask && running.TryGetValue(intent.Component, out var activity))
                {
                    activity.OnNewIntent(intent);
                }
                else
                {
                    activity = (Activity)Activator.CreateInstance(intent.Component);
                    running[intent.Component] = activity;
                    activity.OnCreate(null);
                }

                activity.OnResume();

                lock (running)
                {
                    if (foreground != null && foreground != activity && Attribute(foreground.GetType()).NoHistory)
                    {
                        running.Remove(foreground.GetType());
                    }

                    foreground = activity;
                    Monitor.PulseAll(running);
                }
            });
        }

        private static ActivityAttribute Attribute(Type type) => type.GetCustomAttribute<ActivityAttribute>();

        /// <summary>
        /// The app's main thread: it runs what is posted to it in order, and what escapes the app's
        /// code goes to AndroidEnvironment.UnhandledExceptionRaiser, as in Xamarin.Android.
        /// </summary>
        private sealed class MainThread : SynchronizationContext
        {
            private readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();

            public MainThread()
            {
                new Thread(Loop) { IsBackground = true, Name = "main" }.Start();
            }

            public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

            private void Loop()
            {
                SetSynchronizationContext(this);

                foreach (var (callback, state) in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        callback(state);
                    }
                    catch (Exception ex)
                    {
                        if (!AndroidEnvironment.Raise(ex))
                        {
                            Console.WriteLine($"Unhandled in the app: {ex.GetType().Name}: {ex.Message}");
                        }
                    }
                }
            }
        }
    }
}

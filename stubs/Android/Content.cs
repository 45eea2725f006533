// Stand-in for Android's Android.Content types: the app's context, intents and resources.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";

        /// <summary>The activities this device started, in order.</summary>
        public static readonly List<Intent> Started = new List<Intent>();

        public Context ApplicationContext => Application.Context;

        public Res.Resources Resources { get; } = new Res.Resources();

        /// <summary>
        /// A fixed name here; on Android it is the package name from the app's manifest.
        /// </summary>
        public string PackageName => "forensicApp";

        /// <summary>The app's files folder: the user's Personal folder here, as on Android. Like
        /// Android 7 and later, it refuses to make a file that every app can read.</summary>
        public Stream OpenFileOutput(string name, FileCreationMode mode)
        {
            if (mode == FileCreationMode.WorldReadable)
                throw new System.Security.SecurityException("MODE_WORLD_READABLE no longer supported");
            return File.Create(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name));
        }

        public void StartActivity(Intent intent)
        {
            // Android 7 and later let no file:// address leave the app.
            if (intent.Data != null && intent.Data.ToString().StartsWith("file://"))
                throw new FileUriExposedException(intent.Data + " exposed beyond app through Intent.getData()");
            // Here only a VIEW intent can find no handler, and only through the PdfViewerInstalled
            // switch, whatever its data type; Android looks for a matching activity for every
            // intent.
            if (intent.Action == Intent.ActionView && !Host.PdfViewerInstalled)
                throw new ActivityNotFoundException("No Activity found to handle " + intent.Action);
            lock (Started)
                Started.Add(intent);
            Host.Show($"[intent] {intent.Action} {intent.Data} {intent.Type}");
        }

        public object GetSystemService(string name)
        {
            return name == NotificationService ? new NotificationManager() : null;
        }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action) { Action = action; }

        public Intent(Context context, Type type) { Component = type; }

        public string Action { get; }
        public Type Component { get; }
        public Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Bundle Extras { get; private set; }

        public Intent SetDataAndType(Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            (Extras = Extras ?? new Bundle()).PutString(name, value);
            return this;
        }
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute
    {
        public string Permission { get; set; }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearWhenTaskReset = 0x80000,
        NewTask = 0x10000000
    }

    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        /// <summary>
        /// Any id gives a drawable here; Android throws Resources.NotFoundException for an id with
        /// no resource.
        /// </summary>
        public Drawable GetDrawable(int id) => new Drawable(id);
    }
}

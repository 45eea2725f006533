// Stand-in for Android's Android.App types: activities, services and notifications.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState) { }

        /// <summary>What the system does when it starts the activity: the app's files folder
        /// (.NET's Personal folder, $HOME/Documents on Linux) exists before the app runs.</summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            OnCreate(savedInstanceState);
        }
    }

    public class Service : Context
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }

    public class Notification
    {
        public int SmallIcon;
        public string ContentTitle;
        public string ContentText;
        public bool AutoCancel;
        public int Defaults;
        public PendingIntent ContentIntent;
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1
    }

    public class NotificationManager
    {
        /// <summary>The notifications raised on this device, in order.</summary>
        public static readonly List<Notification> Posted = new List<Notification>();

        /// <summary>
        /// The id is ignored and every call adds to Posted; Android replaces an earlier
        /// notification posted with the same id.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            lock (Posted)
                Posted.Add(notification);
            Host.Show($"[notification] {notification.ContentTitle}: {notification.ContentText}");
        }
    }

    public class PendingIntent
    {
        public Intent Intent { get; private set; }

        /// <summary>
        /// The request code and flags are ignored here; on Android, UpdateCurrent makes a matching
        /// existing pending intent take the new intent's extras.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent { Intent = intent };
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x8000000
    }
}

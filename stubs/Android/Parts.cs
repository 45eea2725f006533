// Stand-in for the smaller Android namespaces the app's Android head uses.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;

        public void PutString(string key, string value) => values[key] = value;
    }

    public class FileUriExposedException : Exception
    {
        public FileUriExposedException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }

        public string AbsolutePath { get; }
    }
}

namespace Android.Support.V4.Content
{
    /// <summary>Gives other apps a content:// address for a file in the app's files folder, the
    /// "files" root of the provider in the manifest.</summary>
    public class FileProvider
    {
        /// <summary>
        /// Any authority is accepted and the files folder is the only root; on Android, an
        /// authority with no provider in the manifest or a file under no configured root fails.
        /// </summary>
        public static Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            string root = System.IO.Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            string relative = System.IO.Path.GetRelativePath(root, file.AbsolutePath);
            if (relative.StartsWith("..") || System.IO.Path.IsPathRooted(relative))
                throw new ArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
            // The relative path goes in unencoded, so a name with spaces keeps them; Android's
            // FileProvider percent-encodes the path.
            return Net.Uri.Parse($"content://{authority}/files/{relative.Replace(System.IO.Path.DirectorySeparatorChar, '/')}");
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast
    {
        /// <summary>The toasts shown on this device, in order.</summary>
        public static readonly List<string> Shown = new List<string>();

        string text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

        public void Show()
        {
            lock (Shown)
                Shown.Add(text);
            Host.Show("[toast] " + text);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
        public Drawable(int id) { Id = id; }

        /// <summary>The resource id the drawable was loaded from.</summary>
        public int Id { get; }
    }
}

namespace Android.Views
{
    public class View
    {
        /// <summary>
        /// The context comes from Forms.Context here, where an Android view is given one when it is
        /// created.
        /// </summary>
        public Context Context { get; } = Xamarin.Forms.Forms.Context;

        public Content.Res.Resources Resources => Context.Resources;

        public Graphics.Drawables.Drawable Background { get; private set; }

        public void SetBackgroundDrawable(Graphics.Drawables.Drawable d) => Background = d;
    }
}

namespace Android.Support.V4.App
{
    public class NotificationCompat
    {
        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context) { }

            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Builder SetContentTitle(string title) { notification.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { notification.ContentText = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetDefaults(int defaults) { notification.Defaults = defaults; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Notification Build() => notification;
        }
    }
}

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

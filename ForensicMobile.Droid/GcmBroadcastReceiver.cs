/*
 * Receives Google Cloud Messaging broadcasts and turns them into server registration calls and
 * user notifications. GcmBroadcastReceiver accepts receive, registration and retry intents in the
 * "forensicApp" category from senders holding the c2dm SEND permission, and its base class passes
 * them to GcmService. GcmService reports registration changes through
 * Utils.UpdateDeviceRegistration and reads the reply in the background through
 * HandleRequestCompleted and endRegistrationNotify. Incoming messages with text become a
 * notification that opens MainActivity.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ForensicMobile;
using Forensic.Common;
using Android.Support.V4.App;
using System.Net;

namespace ForensicMobile.Droid
{
    [Android.Runtime.Preserve(AllMembers = true)]
    [BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
    [IntentFilter(
       new[] { "com.google.android.c2dm.intent.RECEIVE" },
        Categories = new[] { "forensicApp" })]
    [IntentFilter(
        new[] { "com.google.android.c2dm.intent.REGISTRATION" },
        Categories = new[] { "forensicApp" })]
    [IntentFilter(
        new[] { "com.google.android.gcm.intent.RETRY" },
        Categories = new[] { "forensicApp" })]
    public class GcmBroadcastReceiver : Gcm.Client.GcmBroadcastReceiverBase<GcmService>
    {
        //The SENDER_ID is your Google API Console App Project Number
        public static string[] SENDER_IDS = new string[] { "YOUR_GCM_SENDER_ID" };
    }

    [Android.Runtime.Preserve(AllMembers = true)]
    [Service] //Must use the service tag
    public class GcmService : Gcm.Client.GcmServiceBase
    {
        /// <summary>
        /// The sender IDs declared on the receiver are handed to the base class, which uses them
        /// for registration.
        /// </summary>
        public GcmService() : base(GcmBroadcastReceiver.SENDER_IDS) { }

        /// <summary>
        /// Reports the new registration to the server with UnRegister false; the handler is
        /// attached before UpdateDeviceRegistration runs.
        /// </summary>
        protected override void OnRegistered(Context context, string registrationId)
        {
            //Send this registrationId to your server component. This is your Device ID.
            NotificationInfo info = new NotificationInfo();
            info.OS = DeviceOS.Android;
            info.RegistrationId = registrationId;
            info.UnRegister = false;
            Utils u = new Utils();
            u.RequestCompleted += HandleRequestCompleted;
            u.UpdateDeviceRegistration(info);
        }

        /// <summary>
        /// Starts reading the server response asynchronously, passing the request itself as state
        /// so endRegistrationNotify can finish it; any exception here is discarded.
        /// </summary>
        private void HandleRequestCompleted(object sender, RequestEventsArgs e)
        {
           try
           {
                e.HttpRequest.BeginGetResponse(new AsyncCallback(endRegistrationNotify), e.HttpRequest);
           }
           catch {
           
            }
        }

        private void endRegistrationNotify(IAsyncResult result)
        {
            try
            {
                // The response is only disposed, releasing the connection; its status and body are
                // ignored, and failures are swallowed.
                using (HttpWebResponse response = (result.AsyncState as HttpWebRequest).EndGetResponse(result) as HttpWebResponse)
                {
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same request as OnRegistered, with UnRegister true to mark it as an unregistration.
        /// </summary>
        protected override void OnUnRegistered(Context context, string registrationId)
        {
            NotificationInfo info = new NotificationInfo();
            info.OS = DeviceOS.Android;
            info.RegistrationId = registrationId;
            info.UnRegister = true;
            Utils u = new Utils();
            u.RequestCompleted += HandleRequestCompleted;
            u.UpdateDeviceRegistration(info);
        }

        /// <summary>
        /// Only an intent carrying a string extra named "message" produces a notification; anything
        /// else is ignored.
        /// </summary>
        protected override void OnMessage(Context context, Intent intent)
        {
            if (intent != null)
            {
                if (intent.Extras != null)
                {
                    string msg =  intent.Extras.GetString("message");
                    if (msg != null)
                        createNotification("New documents available", msg);
                }
            }
        }

        protected override bool OnRecoverableError(Context context, string errorId)
        {
            return false;
        }

        protected override void OnError(Context context, string errorId)
        {
        }


        /// <summary>
        /// Every notification uses id 1, so a new one replaces any still shown. Tapping it opens
        /// MainActivity and dismisses it, and request code 0 with UpdateCurrent reuses one pending
        /// intent.
        /// </summary>
        void createNotification(string title, string desc)
        {
            var c = Android.App.Application.Context;

            var notificationBuilder = new NotificationCompat.Builder(c);

            notificationBuilder.SetSmallIcon(Resource.Drawable.icon);
            notificationBuilder.SetContentTitle(title);
            notificationBuilder.SetContentText(desc);
            notificationBuilder.SetAutoCancel(true);
            notificationBuilder.SetDefaults((int)NotificationDefaults.Sound);
            var intent = new Intent(c, typeof(MainActivity));
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.UpdateCurrent);
            notificationBuilder.SetContentIntent(pendingIntent);

            Notification notification = notificationBuilder.Build();

            var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);

            notificationManager.Notify(1, notification);
        }
    }
}

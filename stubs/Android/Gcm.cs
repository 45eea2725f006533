// Stand-in for the GCM client library and Google's push service: registration makes an id,
// keeps it in the app's files folder and delivers it to the app's receiver as the REGISTRATION
// intent does on a device; the host delivers push messages as RECEIVE intents.
using System;
using System.IO;
using System.Linq;
using Android;
using Android.App;
using Android.Content;

namespace Gcm.Client
{
    public static class GcmClient
    {
        public const string RegistrationAction = "com.google.android.c2dm.intent.REGISTRATION";
        public const string ReceiveAction = "com.google.android.c2dm.intent.RECEIVE";

        static string IdFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "gcm_registration_id");

        public static void CheckDevice(Context context) { }

        public static void CheckManifest(Context context) { }

        public static string GetRegistrationId(Context context) => File.Exists(IdFile) ? File.ReadAllText(IdFile) : string.Empty;

        public static void Register(Context context, params string[] senderIds)
        {
            string id = "APA91b" + Guid.NewGuid().ToString("N");
            File.WriteAllText(IdFile, id);
            Deliver(context, new Intent(RegistrationAction).PutExtra("registration_id", id));
        }

        /// <summary>Delivers an intent to the app's GCM receiver on the main thread, as the system does.</summary>
        public static void Deliver(Context context, Intent intent)
        {
            var receiver = context.GetType().Assembly.GetTypes().First(t => !t.IsAbstract && t.BaseType != null
                && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(GcmBroadcastReceiverBase<>));
            Host.Post(() => ((BroadcastReceiver)Activator.CreateInstance(receiver)).OnReceive(context, intent));
        }
    }

    public abstract class GcmBroadcastReceiverBase<T> : BroadcastReceiver where T : GcmServiceBase, new()
    {
        public override void OnReceive(Context context, Intent intent) => new T().Handle(context, intent);
    }

    public abstract class GcmServiceBase : Service
    {
        protected GcmServiceBase(params string[] senderIds) { }

        internal void Handle(Context context, Intent intent)
        {
            if (intent.Action == GcmClient.ReceiveAction)
                OnMessage(context, intent);
            else if (intent.Extras?.GetString("unregistered") is string unregistered)
                OnUnRegistered(context, unregistered);
            else
                OnRegistered(context, intent.Extras?.GetString("registration_id"));
        }

        protected abstract void OnRegistered(Context context, string registrationId);
        protected abstract void OnUnRegistered(Context context, string registrationId);
        protected abstract void OnMessage(Context context, Intent intent);
        protected abstract void OnError(Context context, string errorId);
        protected virtual bool OnRecoverableError(Context context, string errorId) => true;
    }
}

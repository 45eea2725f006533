using System;
using System.Net;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Forensic.Common;
using Gcm;
using Gcm.Client;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ForensicMobile.Droid
{
    /// <summary>
    /// MainActivity to load Forms project.
    /// </summary>
    [Android.Runtime.PreserveAttribute]
    [Activity(Label = "Forensics App", Icon = "@drawable/icon", MainLauncher = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)] 
    public class MainActivity : FormsApplicationActivity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MainActivity"/> class.
        /// </summary>
        public MainActivity()
        {
        }

        /// <summary>
        /// Called when the activiity is created.
        /// </summary>
        /// <param name="bundle">Potential input parameters.</param>
        protected override void OnCreate(Bundle bundle)
        {
            // The base activity must be set up before Xamarin.Forms can initialize against it, and
            // Forms must be initialized before App is constructed below.
            base.OnCreate(bundle);

            Forms.Init(this, bundle);

            // Registration for push notifications.
            GcmClient.CheckDevice(this);
            // CheckDevice and CheckManifest run before any registration call, so a device or
            // manifest that cannot use GCM stops start-up here rather than during registration.
            GcmClient.CheckManifest(this);
            var regId = GcmClient.GetRegistrationId(this.ApplicationContext);
            // An empty registration id means this device has no GCM registration yet, so it
            // registers with the sender ids; otherwise the existing id is sent to the server.
            if (regId.Equals(string.Empty))
            {
                GcmClient.Register(this, GcmBroadcastReceiver.SENDER_IDS);
            }
            else
            {
                // Register a server if it registered in Android OS.
                var registrationParam = new NotificationInfo();
                registrationParam.RegistrationId = regId;
                registrationParam.OS = DeviceOS.Android;
                registrationParam.UnRegister = false; // Register to server.

                var utils = new Utils();
                // The handler is attached before the update call so that the completion event is
                // not missed.
                utils.RequestCompleted += HandleRequestCompleted;
                utils.UpdateDeviceRegistration(registrationParam);
            }

            System.Console.Write(regId);

            LoadApplication(new App());
        }

        /// <summary>
        /// Handles the request completed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void HandleRequestCompleted(object sender, RequestEventsArgs e)
        {
            try
            {
                // Any exception from starting the response is swallowed, so a failed server
                // notification never interrupts the app.
                e.HttpRequest.BeginGetResponse(new AsyncCallback(endRegistrationNotify), e.HttpRequest);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ends the registration notify.
        /// </summary>
        /// <param name="result">Result.</param>
        private void endRegistrationNotify(IAsyncResult result)
        {
            // The request travels in AsyncState, so it is read back from there to finish the call.
            // A refused or failed notice is dropped too, so it never interrupts the app.
            try
            {
                using (var response = (result.AsyncState as HttpWebRequest).EndGetResponse(result) as HttpWebResponse)
                {
                    if (response != null)
                    {
                        // Nothing to do.
                    }
                }
            }
            catch
            {
            }
        }
    }
}

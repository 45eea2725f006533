/*
 * Exercises the Android side through the launched activity. It delivers push and registration
 * intents and checks the posted notification and the server's registration list. It also calls the
 * local store's RefillFiles and InsertFile directly.
 */
using System;
using System.Linq;
using System.Threading;
using Android;
using Android.App;
using Android.Content;
using Forensic.Common;
using Gcm.Client;
using Xunit;
using static ForensicMobile.Tests.TestApp;

namespace ForensicMobile.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void APushMessageRaisesTheNotificationAndUnregisteringTellsTheServer()
        {
            var activity = Launch();
            GcmClient.Deliver(activity, new Intent(GcmClient.ReceiveAction).PutExtra("message", "Two new manuals"));
            Assert.True(Host.WaitFor(() => NotificationManager.Posted.Any(n => n.ContentTitle == "New documents available" && n.ContentText == "Two new manuals")));

            // The registration id obtained at launch must first reach the server. An intent with
            // an "unregistered" extra must then remove that same id.
            string id = GcmClient.GetRegistrationId(activity);
            Assert.True(Host.WaitFor(() => Server.Registrations.Contains(id)));
            GcmClient.Deliver(activity, new Intent(GcmClient.RegistrationAction).PutExtra("unregistered", id));
            Assert.True(Host.WaitFor(() => !Server.Registrations.Contains(id)));
        }

        [Fact]
        public void RefillKeepsOwnedDocumentsAndInsertFileUpdatesTheDateOfAKnownFile()
        {
            Launch();
            // Only owned has an Id_Account set, and RefillFiles must return and keep only that
            // document while dropping other.
            var owned = new DocumentoXAccount { DocGUID = Guid.NewGuid(), Nome = "owned.pdf", Titolo = "Owned", Id_Account = 3 };
            var other = new DocumentoXAccount { DocGUID = Guid.NewGuid(), Nome = "other.pdf", Titolo = "Other" };
            Assert.Equal(new[] { "owned.pdf" }, Db.RefillFiles(new[] { owned, other }).Select(f => f.FileName));
            Assert.Equal(new[] { "owned.pdf" }, Db.GetFiles().Select(f => f.FileName));

            Db.InsertFile(new UserFile(other));
            var first = Db.GetFiles().Single(f => f.FileName == "other.pdf").DataDownload;
            // The pause makes sure a second insert of the same file gets a later DataDownload. It
            // also shows that the existing row is updated rather than duplicated.
            Thread.Sleep(20);
            Db.InsertFile(new UserFile(other));
            var again = Db.GetFiles().Single(f => f.FileName == "other.pdf");
            Assert.True(again.DataDownload > first);
            Assert.Equal(other.DocGUID.ToString(), again.guid);
        }
    }
}

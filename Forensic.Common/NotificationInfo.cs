/*
 * Holds a device's push registration ID, its platform, and whether to unregister.
 */
namespace Forensic.Common
{
    public enum DeviceOS
    {
        /// <summary>
        /// Numbering starts at 1, so default(DeviceOS), which is 0, matches no named member.
        /// </summary>
        Android = 1,
        iOS = 2,
        WinPhone = 3,
    }
    public class NotificationInfo
    {
        public NotificationInfo()
        {
            UnRegister = false;
        }
        public DeviceOS OS { get; set; }
        public string RegistrationId { get; set; }
        public bool UnRegister { get; set; }

    }
}

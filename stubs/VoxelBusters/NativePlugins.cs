// Stand-in for the native-plugins notification service (VoxelBusters.NativePlugins): local notifications are kept in a list and printed.
using System;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType
    {
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 4,
    }

    public enum eNotificationRepeatInterval
    {
        NONE,
    }

    public class CrossPlatformNotification
    {
        public class AndroidSpecificProperties
        {
            public string ContentTitle;
        }

        public string AlertBody;
        public DateTime FireDate;
        public eNotificationRepeatInterval RepeatInterval;
        public AndroidSpecificProperties AndroidProperties;
    }

    public class NotificationService
    {
        // The notifications scheduled since the last CancelAllLocalNotification, in order; tests read this.
        public readonly List<CrossPlatformNotification> Scheduled = new List<CrossPlatformNotification>();

        public void RegisterNotificationTypes(NotificationType types)
        {
            Console.WriteLine("[push] registered " + types);
        }

        public void ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            // Here scheduling only records and prints the notification; nothing reaches the
            // operating system, so no notification ever appears at FireDate.
            Scheduled.Add(notification);
            var title = notification.AndroidProperties != null ? notification.AndroidProperties.ContentTitle : null;
            Console.WriteLine("[push] scheduled \"" + title + "\" \"" + notification.AlertBody + "\" at " + notification.FireDate);
        }

        public void CancelAllLocalNotification()
        {
            Console.WriteLine("[push] cancelled all (" + Scheduled.Count + ")");
            Scheduled.Clear();
        }
    }

    public static class NPBinding
    {
        public static readonly NotificationService NotificationService = new NotificationService();
    }
}

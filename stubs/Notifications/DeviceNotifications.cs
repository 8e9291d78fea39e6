// Stand-in for the device's local notifications: keeps each scheduled notification (id, time, text); nothing is shown.
using System;
using System.Collections.Generic;

public static class DeviceNotifications
{
    public class Notification
    {
        public int Id;
        public DateTime Time;
        public string Text;
    }

    public static readonly List<Notification> Scheduled = new List<Notification>();

    // As on a device, scheduling again under the same id replaces the earlier notification.
    public static void Schedule(int id, DateTime time, string text)
    {
        Cancel(id);
        Scheduled.Add(new Notification { Id = id, Time = time, Text = text });
    }

    public static void Cancel(int id)
    {
        Scheduled.RemoveAll(n => n.Id == id);
    }
}

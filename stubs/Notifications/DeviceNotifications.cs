// Stand-in for the device's local notifications: keeps each scheduled notification (id, time, text) and logs it; nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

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
        Debug.Log("Notification scheduled: " + id + " at " + time.ToString("yyyy-MM-dd HH:mm:ss") + ": " + text);
    }

    public static void Cancel(int id)
    {
        Scheduled.RemoveAll(n => n.Id == id);
    }
}

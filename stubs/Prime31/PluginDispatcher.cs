// Stand-in for the plugins' native callback channel: queued plugin events run on the next engine frame, from a hidden object kept across scenes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class PluginDispatcher : MonoBehaviour
    {
        static PluginDispatcher instance;
        static List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

        public static void Post(Action action)
        {
            queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
            if (instance == null)
            {
                GameObject go = new GameObject("PluginDispatcher");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<PluginDispatcher>();
            }
        }

        // Runs what was posted before this frame; what those actions post waits for the next one.
        void Update()
        {
            List<KeyValuePair<int, Action>> due = queue.FindAll(p => p.Key < Time.frameCount);
            queue.RemoveAll(p => p.Key < Time.frameCount);
            foreach (KeyValuePair<int, Action> posted in due)
                posted.Value();
        }

        // The engine was reset: events of the old run are dropped.
        void OnDestroy()
        {
            queue.Clear();
        }
    }
}

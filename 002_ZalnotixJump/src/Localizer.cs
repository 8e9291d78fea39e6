/*
 * Keeps the translation table for one language, taken from the PlayerPrefs key "Local" or, on
 * first run, from the system language. Setting Current stores the choice and calls Switch. Switch
 * empties the table, reloads it from the XML resource named after the enum value (such as
 * "German") and raises OnLocalsChanged. The Localize overloads look keys up in that table and
 * return a not-found message when a key is absent.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public static class Localizer
{
    public enum Locals : byte
    {
        English,
        French,
        Italian,
        German,
        Spanish,
        Portuguese,
        Hungarian,
    }
    private static readonly Localizer.Locals Default = Localizer.Locals.English;

    public static event Action<Localizer.Locals> OnLocalsChanged;

    public static Localizer.Locals Current
    {
        get
        {
            return (Localizer.Locals)PlayerPrefs.GetInt("Local", (int)Default);
        }
        set
        {
            // Reloads only when nothing is stored yet or the value differs, so setting the same
            // language again raises no event.
            if(!PlayerPrefs.HasKey("Local") || (byte)value != (byte)PlayerPrefs.GetInt("Local"))
            {
                PlayerPrefs.SetInt("Local", (int)value);
                Switch();
            }
        }
    }

    private static Dictionary<string, string> Container = new Dictionary<string, string>();

    static Localizer()
    {
        // Subscribing to the event runs this constructor before the handler is added, so the first
        // Switch here notifies no one. Hungarian has no case and can only be chosen by setting
        // Current.
        if (!PlayerPrefs.HasKey("Local"))
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.French:
                    Current = Localizer.Locals.French;
                    break;
                case SystemLanguage.Italian:
                    Current = Localizer.Locals.Italian;
                    break;
                case SystemLanguage.German:
                    Current = Localizer.Locals.German;
                    break;
                case SystemLanguage.Spanish:
                    Current = Localizer.Locals.Spanish;
                    break;
                case SystemLanguage.Portuguese:
                    Current = Localizer.Locals.Portuguese;
                    break;
                default:
                    Current = Default;
                    break;
            }
        }
        else
        {
            Switch();
        }
    }

    private static void Switch()
    {
        Container.Clear();
        AddFrom(Current.ToString());
        if (OnLocalsChanged != null)
            OnLocalsChanged(Current);
    }

    private static void AddFrom(string resName)
    {
        XmlHelper.LoadResource(doc => {
            foreach (XmlNode item in doc.FirstChild.ChildNodes)
            {
                string k = item.GetAttribute("K", string.Empty),
                    v = item.GetAttribute("V", string.Empty);
                // The first value for a key wins; later duplicates are logged and ignored.
                if (Container.ContainsKey(k))
                {
                    Debug.Log(string.Format("Key \"{0}\" already in with value: \"{1}\". New Value: \"{2}\".", k, Container[k], v));
                    continue;
                }
                Container.Add(k, v);
            }
        }, resName);
    }

    public static string Localize(string str)
    {
        string ret;
        if (!Container.TryGetValue(str, out ret))
            Debug.Log(ret = string.Format("Localization not found: {0}", str));
        return ret;
    }
    public static string Localize(string str, string oldVal, string newVal)
    {
        string ret;
        if (!Container.TryGetValue(str, out ret))
            Debug.Log(ret = string.Format("Localization not found: {0}", str));
        return ret.Replace(oldVal, newVal);
    }
    public static string Localize(string str, string[] oldVals, string[] newVals)
    {
        string ret;
        if (!Container.TryGetValue(str, out ret))
            Debug.Log(ret = string.Format("Localization not found: {0}", str));
        // The loop runs while either array still has entries, so both arrays must be the same
        // length. Replacements apply in order, so a later oldVal can match text that an earlier
        // newVal inserted.
        for (int i = 0; i < oldVals.Length || i < newVals.Length; i++)
        {
            ret = ret.Replace(oldVals[i], newVals[i]);
        }
        return ret;
    }
    public static string LocalizeFormatted(string str, params string[] @params)
    {
        // The translated text is the format string, so its {0}, {1} placeholders take the params
        // in order.
        return string.Format(Localize(str), @params);
    }
}

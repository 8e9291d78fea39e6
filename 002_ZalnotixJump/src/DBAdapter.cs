/*
 * Wraps each game-server endpoint in one method that builds a form POST, sends it through
 * WWWClient's shared request queue and reports back through the caller's delegate. Every method
 * follows the same order: create a WWWRequest that stores onCompleted as its public callback, add
 * the form fields, add an HMAC over selected field values where the endpoint needs one, attach a
 * typed shared handler as the private callback, then pass the request to WWWClient.Send. DBUser
 * and DBTheme are the records these calls work with: a user holds per-theme scores, and each theme
 * holds one score per challenge mode.
 */
using System;
using System.Collections.Generic;
using CustomLitJson;
using UnityEngine;

public sealed class DBAdapter
{
    /// <summary>
    /// The base URL comes from the ZALNOTIX_SERVER environment variable when it is set, otherwise
    /// from the built-in default. Endpoint paths are appended directly, so the base should not end
    /// in a slash.
    /// </summary>
    public static readonly string ServerAddress = Environment.GetEnvironmentVariable("ZALNOTIX_SERVER") ?? "http://203.0.113.10";

    public DBAdapter() { }

    public void CheckUser(long fbId, string gcid, string firstName, string lastName, System.Action<FacebookDBFriend, bool> onCompleted)
    {
        var request = new WWWRequest(ServerAddress + "/CheckUser", onCompleted);
        request.AddField("fid", fbId.ToString());
        request.AddField("gid", gcid);
        request.AddField("fn", firstName);
        request.AddField("ln", lastName);
        // The signed text is the field values joined with no separator, in field order. For
        // example, fid 7, gid "g" and names "A" and "B" sign "7gAB".
        request.AddHMAC(fbId.ToString() + gcid + firstName + lastName);
        // Without a completion delegate no private callback is attached, so WWWClient receives the
        // response and discards it.
        if (onCompleted != null)
            request.PrivateCallback = CommunicationBaseHandlers.CallbackHandler<FacebookDBFriend>;
        WWWClient.Send(request);
    }

    public void GetFaceBookFriends(long fbId, string gcid, long[] friendFbIds, System.Action<List<FacebookDBFriend>, bool> onCompleted)
    {
        // An empty id array completes at once, inside this call, with an empty list and success
        // true, and no request is sent.
        if (friendFbIds.Length == 0)
        {
            onCompleted(new List<FacebookDBFriend>(), true);
            return;
        }

        var request = new WWWRequest(ServerAddress + "/CheckFBIds", onCompleted);
        request.AddField("fid", fbId.ToString());
        request.AddField("gid", gcid);
        // All ids go in one field as a JSON array, e.g. ids 1, 2 and 3 become "[1,2,3]".
        request.AddField("ids", JsonMapper.ToJson(friendFbIds));
        if (onCompleted != null)
            request.PrivateCallback = CommunicationBaseHandlers.CallbackHandler<List<FacebookDBFriend>>;
        WWWClient.Send(request);
    }

    public void GetGameCenterFriends(long fbId, string gcid, string[] friendGCIds, System.Action<List<DBUser>, bool> onCompleted)
    {
        if (friendGCIds.Length == 0)
        {
            onCompleted(new List<DBUser>(), true);
            return;
        }

        var request = new WWWRequest(ServerAddress + "/CheckGCIds", onCompleted);
        request.AddField("fid", fbId.ToString());
        request.AddField("gid", gcid);
        request.AddField("ids", JsonMapper.ToJson(friendGCIds));
        if (onCompleted != null)
            request.PrivateCallback = CommunicationBaseHandlers.CallbackHandler<List<DBUser>>;
        WWWClient.Send(request);
    }

    public void SetGameCenterId(long fbId, string gcId, System.Action<bool> onCompleted)
    {
        var request = new WWWRequest(ServerAddress + "/SetGCId", onCompleted);
        request.AddField("fid", fbId.ToString());
        request.AddField("gid", gcId);
        request.AddHMAC(fbId.ToString() + gcId);
        if (onCompleted != null)
            request.PrivateCallback = CommunicationBaseHandlers.CallbackHandler;
        WWWClient.Send(request);
    }

    public void SetFaceBookId(long fbId, string gcId, System.Action<bool> onCompleted)
    {
        var request = new WWWRequest(ServerAddress + "/SetFBId", onCompleted);
        request.AddField("fid", fbId.ToString());
        request.AddField("gid", gcId);
        request.AddHMAC(fbId.ToString() + gcId);
        if (onCompleted != null)
            request.PrivateCallback = CommunicationBaseHandlers.CallbackHandler;
        WWWClient.Send(request);
    }

    public void SetScore(long fbId, string gcid, ThemeIds theme, ChallangeModes mode, long score, System.Action<bool> onCompleted)
    {
        var request = new WWWRequest(ServerAddress + "/SetScore", onCompleted);
        request.AddField("fid", fbId.ToString());
        request.AddField("gid", gcid);
        request.AddField("theme", ((byte)theme).ToString());
        request.AddField("mode", ((byte)mode).ToString());
        request.AddField("score", score.ToString());
        // The expression starts with a string, so the byte casts are appended as decimal text, not
        // added together. For example, fid 7, gid "g", theme 2, mode 1 and score 500 sign
        // "7g21500".
        request.AddHMAC(fbId.ToString() + gcid + 
            (byte)theme + (byte)mode + score.ToString());
        if (onCompleted != null)
            request.PrivateCallback = CommunicationBaseHandlers.CallbackHandler;
        WWWClient.Send(request);
    }

    public void SetMapProgress(long fbid, string gcid, int progress, System.Action<bool> onCompleted)
    {
        var request = new WWWRequest(ServerAddress + "/SetMapProgress", onCompleted);
        request.AddField("fid", fbid.ToString());
        request.AddField("gid", gcid);
        request.AddField("progress", progress.ToString());
        request.AddHMAC(fbid.ToString() + gcid  + progress.ToString());

        if (onCompleted != null)
            request.PrivateCallback = CommunicationBaseHandlers.CallbackHandler;
        WWWClient.Send(request);
    }
}

/// <summary>
/// One theme's record: its id, its server timestamps and one score for each challenge mode.
/// </summary>
public sealed class DBTheme
{
    public byte _id;
    public DateTime created_at;
    public DateTime updated_at;
    /// <summary>
    /// The scores are stored as ProtectedInt and converted to and from int by the mode indexer.
    /// </summary>
    public ProtectedInt m0, m1, m2;

    public DBTheme() { }

    public DBTheme(byte id)
    {
        _id = id;
    }

    /// <summary>
    /// Maps mode bytes 0, 1 and 2 to m0, m1 and m2. Any other mode value throws
    /// ArgumentOutOfRangeException on both get and set.
    /// </summary>
    public int this[ChallangeModes mode]
    {
        get
        {
            switch ((byte)mode)
            {
                case 0: return m0;
                case 1: return m1;
                case 2: return m2;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        set
        {
            switch ((byte)mode)
            {
                case 0: m0 = value; break;
                case 1: m1 = value; break;
                case 2: m2 = value; break;
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }


    public ThemeIds Id { get { return (ThemeIds)_id; } }
    public DateTime Created { get { return created_at; } }
    public DateTime Updated { get { return updated_at; } }
}

/// <summary>
/// A server user record. The short public field names hold the data, and the properties below give
/// read-only access to it.
/// </summary>
public class DBUser
{
    public long fid;
    public string gid;
    public string fn;
    public string ln;
    public bool isNew;
    public List<DBTheme> t;
    private Dictionary<byte, DBTheme> themes;
    public int mp;

    public DBUser() { }

    public long FbId { get { return fid; } }
    public string GCId { get { return gid; } }
    public string FirstName { get { return fn; } }
    public string LastName { get { return ln; } }
    public bool IsNew { get { return isNew; } }
    public int MapProgress { get { return mp; } }

    /// <summary>
    /// Never returns null. A missing theme is created from its id alone and added to Themes, so
    /// just reading a score for an unplayed theme adds an entry.
    /// </summary>
    public DBTheme this[ThemeIds id]
    {
        get
        {
            var k = (byte)id;
            DBTheme theme;
            if (!Themes.TryGetValue(k, out theme))
                Themes.Add(k, theme = new DBTheme(k));
            return theme;
        }
    }

    /// <summary>
    /// Built lazily on first access from the list t, keyed by theme id. The list is then cleared
    /// and dropped, so entries added to t after that first read are ignored. Two list entries with
    /// the same id make Dictionary.Add throw ArgumentException.
    /// </summary>
    public Dictionary<byte, DBTheme> Themes
    {
        get
        {
            if (themes == null)
            {
                themes = new Dictionary<byte, DBTheme>();
                if (t != null)
                {
                    for (int i = 0; i < t.Count; i++)
                    {
                        var th = t[i];
                        themes.Add((byte)th.Id, th);
                    }
                    t.Clear();
                    t = null;
                }
            }
            return themes;
        }
    }
}

/*
 * A server user shown as a friend, adding a downloadable avatar, an arrival event and score lookup
 * to DBUser's data. StartDownloadAvatar fetches a 120 by 120 profile picture for fid through
 * WWWClient.SendAsync. AvatarCallback then turns the bytes into a texture and raises
 * AvatarArrived.
 */
using System;
using UnityEngine;

public sealed class FacebookDBFriend : DBUser, IFriend
{
    private Texture2D avatar;

    public FacebookDBFriend()
    {

    }

    public string DisplayName
    {
        get { return FirstName; }
        // Assignments are ignored; the name always comes from FirstName.
        set { }
    }

    public Texture2D Avatar
    {
        get
        {
            Debug.Log("FacebookDBFriend.Avatar.get() " + DisplayName);
            return avatar;
        }
        set { avatar = value; }
    }
    public byte ShowCount { get; set; }
    public event Action<IFriend, Texture2D> AvatarArrived;
    public GameCenterFriend GCProfile { get; set; }

    public void StartDownloadAvatar()
    {
        // SendAsync skips the shared queue, so this download runs alongside any queued server
        // call.
        WWWClient.SendAsync(
            new WWWRequest(
                string.Format("https://graph.facebook.com/{0}/picture?width=120&height=120", fid.ToString()),
                null)
            {
                PrivateCallback = AvatarCallback
            });
    }

    private void AvatarCallback(WWWRequest req)
    {
        // On failure the previous avatar is kept and AvatarArrived is not raised.
        if (!req.WWW.Success)
        {
            if (Debug.isDebugBuild)
                Debug.LogError(string.Format("Downloading avatar failed: {0}", req.WWW.response != null ? req.WWW.response.message : "unknown error"));
            return;
        }
		
		if (Debug.isDebugBuild && req.WWW.response.CompressionRatio != 1f)
			Debug.Log(string.Format("Compression ratio: {0}", req.WWW.response.CompressionRatio.ToString()));
        
        // LoadImage resizes the texture to fit the decoded image, so 120 by 120 is only the
        // starting size.
        Avatar = new Texture2D(120, 120);
        Avatar.LoadImage(req.WWW.response.bytes);

        Avatar.Apply();

        Debug.Log("AvatarCallback - WWW.response.bytes: " + req.WWW.response.bytes.Length.ToString());
        
		if (AvatarArrived != null)
            AvatarArrived(this, Avatar);
    }

    public int GetScore(ThemeIds theme, ChallangeModes mode)
    {
        // Goes through the DBUser indexer, so asking for the score of an unplayed theme adds an
        // empty theme entry.
        return this[theme][mode];
    }

    public override string ToString()
    {
		return string.Format("{0} {1} {2}", FbId.ToString(), GCId, DisplayName);
    }

    int IFriend.MapProgress
    {
        get { return MapProgress; }
    }
}

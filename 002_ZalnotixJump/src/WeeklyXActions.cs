/*
 * Holds the weekly tournament data mapped from server replies and builds the requests that fetch
 * or change it. Each request posts the Facebook id as text ("0" when absent) and the Game Center
 * id, plus any tournament fields, to an endpoint under DBAdapter.ServerAddress and sends it
 * through WWWClient. When a callback is given, CommunicationBaseHandlers turns the reply into the
 * result passed to it.
 */
using System;

/// <summary>
/// ywoy identifies the current tournament and sets its end time. last is the previous tournament,
/// with 0 meaning none, and lastEval holds the ywoy recorded at the last evaluation. points is the
/// player's best this week, raised locally after uploads.
/// </summary>
public sealed class WeeklyTournamentStatus
{
	public int last;
   public int lastEval;
	public int ywoy;
	public DateTime now;
	public int points;

	public override string ToString ()
	{
		return string.Format( "last: {0} lastEval: {1} ywoy: {2} points: {3} now: {4}", last, lastEval, ywoy, points, now );
	}
}

/// <summary>
/// pos is the player's place, indexed from 0 by the reward tables, or -1 when unplaced; count is
/// compared by WeeklyTournament as count - 1 to pick rewards.
/// </summary>
public sealed class WeeklyTournamentFriendsStatus
{
	public int pos;
	public int points;
	public int count;
	public WeeklyTournamentFriendStatus[] list;
	
	public override string ToString ()
	{
		return string.Format( "[{0}:{1} - {2}]", points, pos, count );
	}
}

/// <summary>
/// One friend's row in a ranking list.
/// </summary>
public sealed class WeeklyTournamentFriendStatus
{
	public long fbid;
	public string gid;
	public int pos;
	public int points;
}

public static class WeeklyTournamentCommunications
{
	public static void GetStatus( long fbId, string gcid, Action<WeeklyTournamentStatus,bool> callback )
	{
		WWWRequest req = new WWWRequest( 
			string.Format( "{0}/WeeklyTournamentStatus", DBAdapter.ServerAddress ), callback );
		req.AddField( "fid", fbId.ToString() );
		req.AddField( "gid", gcid );
		// Without a callback no reply handler is attached.
		if( callback != null )
			req.PrivateCallback = CommunicationBaseHandlers.CallbackHandler<WeeklyTournamentStatus>;
		WWWClient.Send( req );
	}

	public static void SetStatus( long fbId, string gcid, Action<bool> callback )
	{
		WWWRequest req = new WWWRequest( 
		                                string.Format( "{0}/WeeklyTournamentSetStatus", DBAdapter.ServerAddress ), callback );
		req.AddField( "fid", fbId.ToString() );
		req.AddField( "gid", gcid );
		if( callback != null )
			req.PrivateCallback = CommunicationBaseHandlers.CallbackHandler;
		WWWClient.Send( req );
	}

	public static void GetFriendsStatus( long fbId, string gcid, int ywoy, int idx, int count, Action<WeeklyTournamentFriendsStatus,bool> callback )
	{
		WWWRequest req = new WWWRequest( 
		                                string.Format( "{0}/WeeklyTournamentFriendsStatus", DBAdapter.ServerAddress ), callback, idx );
		req.AddField( "fid", fbId.ToString() );
		req.AddField( "gid", gcid );
		req.AddField( "ywoy", ywoy.ToString() );
		req.AddField( "idx", idx.ToString() );
		req.AddField( "count", count.ToString() );
		if( callback != null )
			req.PrivateCallback = (r)=> { CommunicationBaseHandlers.CallbackHandler<WeeklyTournamentFriendsStatus>(r,
				(request)=>
				{
					// The reply text is mapped by CustomLitJson straight to the ranking type.
					return CustomLitJson.JsonMapper.ToObject<WeeklyTournamentFriendsStatus>( request.WWW.response.Text );
				});};

		WWWClient.Send( req );
	}

	public static void SetStatusAndGetFriendsStatus( long fbId, string gcid, int ywoy, int idx, int count, Action<WeeklyTournamentFriendsStatus,bool> callback )
	{
		WWWRequest req = new WWWRequest( 
		                                string.Format( "{0}/WeeklyTournamentSetStatusAndGetFriendsStatus", DBAdapter.ServerAddress ), callback, idx );
		req.AddField( "fid", fbId.ToString() );
		req.AddField( "gid", gcid );
		req.AddField( "ywoy", ywoy.ToString() );
		req.AddField( "idx", idx.ToString() );
		req.AddField( "count", count.ToString() );
		if( callback != null )
			req.PrivateCallback = (r)=> { CommunicationBaseHandlers.CallbackHandler<WeeklyTournamentFriendsStatus>(r,
				(request)=>
				{
					return CustomLitJson.JsonMapper.ToObject<WeeklyTournamentFriendsStatus>( request.WWW.response.Text );
				});};

		WWWClient.Send( req );
	}

	public static void SendPoints( long fbId, string gcid, int ywoy, int points, Action<bool> callback )
	{
		WWWRequest req = new WWWRequest( 
		                                string.Format( "{0}/WeeklyTournamentSendPoints", DBAdapter.ServerAddress ), callback );
		req.AddField( "fid", fbId.ToString() );
		req.AddField( "gid", gcid );
		req.AddField( "ywoy", ywoy.ToString() );
		req.AddField( "points", points.ToString() );

		// The signature covers fid, gid, ywoy and points joined in that order with no separators
		// (for example "0" + "" + "10" + "500" gives "010500"), so any change to these fields must
		// change this string to match.
		req.AddHMAC( fbId.ToString() + gcid + ywoy.ToString() + points.ToString() );

		// Unlike the other requests, this handler is attached even when callback is null.
		req.PrivateCallback = CommunicationBaseHandlers.CallbackHandler;
		WWWClient.Send( req );
	}

}

/*
 * Registers a user through DBAdapter against the server, then asks for friends among two ids and
 * expects only the registered one back.
 */
using System.Collections.Generic;
using Xunit;

public class ServerTests : Game
{
    public ServerTests() { WaitsForNetwork = true; }

    [Fact]
    public void CheckedUserIsFoundAmongFacebookFriends()
    {
        var db = new DBAdapter();
        FacebookDBFriend me = null;
        db.CheckUser(555001, "", "Ada", "Frog", (user, ok) => { if (ok) me = user; });
        Assert.True(RunUntil(() => me != null));

        List<FacebookDBFriend> found = null;
        // Only 555001 was registered, so exactly one friend returns.
        db.GetFaceBookFriends(555002, "", new long[] { 555001, 555999 }, (list, ok) => { if (ok) found = list; });
        Assert.True(RunUntil(() => found != null));
        Assert.Single(found);
        Assert.Equal("Ada", found[0].FirstName);
    }
}

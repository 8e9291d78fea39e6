/*
 * Round-trips a progress file through XmlHelper: the saved text does not hold the coin value in
 * plain form, loading hands the document back to its callback, and an unreadable file is deleted
 * without calling it. Also maps a friends standing answer, whose first id exceeds the int range,
 * onto its typed fields.
 */
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

public class LibrariesTests : Game
{
    [Fact]
    public void ProgressFileReadsBackAndACorruptOneIsDeleted()
    {
        string path = XmlHelper.Save(doc => {
            var root = doc.CreateElement("F");
            root.SetAttribute("Coins", "1234");
            doc.AppendChild(root);
        }, "Progress");
        Assert.DoesNotContain("1234", File.ReadAllText(path));

        string coins = null;
        XmlHelper.Load(doc => coins = doc.DocumentElement.GetAttribute("Coins"), "Progress");
        Assert.Equal("1234", coins);

        File.WriteAllBytes(path, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17 });
        // coins still reading 1234 afterwards shows the callback was skipped for the overwritten
        // file.
        XmlHelper.Load(doc => coins = "read", "Progress");
        Assert.Equal("1234", coins);
        Assert.False(File.Exists(path));
    }

    [Fact]
    public void FriendsStandingAnswerMapsToItsFields()
    {
        var status = CustomLitJson.JsonMapper.ToObject<WeeklyTournamentFriendsStatus>(
            "{\"pos\":1,\"points\":70,\"count\":2,\"list\":[{\"fbid\":100000000001,\"gid\":\"g1\",\"pos\":0,\"points\":90},{\"fbid\":7,\"gid\":\"\",\"pos\":1,\"points\":70}]}");
        Assert.Equal(1, status.pos);
        Assert.Equal(2, status.list.Length);
        Assert.Equal(100000000001L, status.list[0].fbid);
        Assert.Equal(90, status.list[0].points);
    }
}

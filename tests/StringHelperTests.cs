// stringHelper's rules as hiscoreDialog's name field and the server replies use them.
using Xunit;

public class StringHelperTests
{
    [Fact]
    public void NameFieldIsCleanedCheckedForBannedWordsAndCountsParsed()
    {
        stringHelper.Initialize();
        // Tabs and line breaks are removed and the leading space is kept. Cleaning an already
        // cleaned name changes nothing.
        string legal = stringHelper.MakeLegal(" Top\tPlayer\r\n");
        Assert.Equal(" TopPlayer", legal);
        Assert.Equal(legal, stringHelper.MakeLegal(legal));

        // Matching ignores case but needs a whole word, so "Bass" is not flagged.
        Assert.True(stringHelper.ContainsBannedWords("big DAMN player"));
        Assert.False(stringHelper.ContainsBannedWords("Bass player"));

        Assert.Equal(12, stringHelper.TryParseInt("12"));
        // A negative result marks failure, so a negative number and a number followed by text both
        // come back below zero.
        Assert.True(stringHelper.TryParseInt("-3") < 0);
        Assert.True(stringHelper.TryParseInt("12 waves") < 0);
        // Spaces, ampersands and equals signs are percent-encoded.
        Assert.Equal("a%20b%26c%3Dd", stringHelper.MakeURLParameter("a b&c=d"));
    }
}

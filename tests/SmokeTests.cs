using UnityEngine;
using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void SongFileReads()
    {
        var data = KaraokeReader.ReadKaraokeFile("songs/song_peadance_easy", false);
        Assert.True(data.Sequences.Length > 0);
    }
}

/*
 * Saves edited progress through GameMoneyCtr, checks that the stored "Money" PlayerPrefs string
 * holds the money as JSON, then reads it back as a separate object with each edited field intact.
 */
using UnityEngine;
using UnityEngine.PlayerLoop;
using Xunit;

public class ProgressTests
{
    [Fact]
    public void ProgressIsSavedAsJsonAndReadBack()
    {
        Engine.Reset();
        GameMoneyCtr.isInit = false;
        var data = GameMoneyCtr.getData();
        data.money = 1234;
        data.gameProcess = 7;
        data.chr3_Unlock = true;
        GameMoneyCtr.setData(data);
        Assert.Contains("\"money\":1234", PlayerPrefs.GetString("Money"));

        // With isInit cleared again, getData is expected to return a new object rather than the
        // one just saved, as NotSame checks.
        GameMoneyCtr.isInit = false;
        var read = GameMoneyCtr.getData();
        Assert.NotSame(data, read);
        Assert.Equal(1234, read.money);
        Assert.Equal(7, read.gameProcess);
        Assert.True(read.chr3_Unlock);
    }
}

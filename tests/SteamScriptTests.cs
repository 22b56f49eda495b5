/*
 * Checks that an achievement is set only while SteamManager.Initialized is true. ResetAll clears
 * the stats first, and Initialized is put back to false at the end.
 */
using Steamworks;
using Xunit;

public class SteamScriptTests : EngineTest
{
    [Fact]
    public void AchievementIsSetOnlyWhenSteamRuns()
    {
        SteamUserStats.ResetAll();
        SteamManager.Initialized = false;
        SteamScript.UnlockAchievement("FirstDeath");
        SteamUserStats.GetAchievement("FirstDeath", out bool achieved);
        Assert.False(achieved);

        SteamManager.Initialized = true;
        SteamScript.UnlockAchievement("FirstDeath");
        SteamUserStats.GetAchievement("FirstDeath", out achieved);
        Assert.True(achieved);
        SteamManager.Initialized = false;
    }
}

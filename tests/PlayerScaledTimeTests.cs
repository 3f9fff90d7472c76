/*
 * Tests run the mod against the stub server. Start gives each test a fresh temporary working
 * directory, so the ModConfig files stay separate, optionally writes a config file, and then
 * starts the mod system. Each test then simulates joins and leaves and reads CalendarSpeedMul
 * after each one.
 */
using System.IO;
using PlayerScaledTime;
using Vintagestory.API.Server;
using Xunit;

public class PlayerScaledTimeTests
{
    private static ICoreServerAPI Start(string config)
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        Directory.CreateDirectory("ModConfig");
        if (config != null)
        {
            File.WriteAllText("ModConfig/PlayerScaledTimeConfig.json", config);
        }
        var api = new ICoreServerAPI();
        new PlayerScaledTimeModSystem().StartServerSide(api);
        return api;
    }

    [Fact]
    public void DefaultsAreStoredAndSpeedFollowsPlayersUpToMaxSpeed()
    {
        var api = Start(null);
        Assert.Equal("{\"NumDesiredPlayers\":5,\"MaxSpeed\":0.5}", File.ReadAllText("ModConfig/PlayerScaledTimeConfig.json"));
        api.Join("Ann");
        api.Join("Bob");
        // With the defaults, the expected values follow players / NumDesiredPlayers × MaxSpeed:
        // 2/5 × 0.5 = 0.2 here, and 1/5 × 0.5 = 0.1 after Ann leaves.
        Assert.Equal(0.2f, api.World.Calendar.CalendarSpeedMul);
        api.Leave("Ann");
        Assert.Equal(0.1f, api.World.Calendar.CalendarSpeedMul);
        for (var i = 0; i < 6; i++)
        {
            api.Join("P" + i);
        }
        // Seven players are online now, which would give 7/5 × 0.5 = 0.7, so the expected 0.5
        // shows the speed is capped at MaxSpeed.
        Assert.Equal(0.5f, api.World.Calendar.CalendarSpeedMul);
    }

    [Fact]
    public void StoredValuesAreUsedAndZeroDesiredPlayersGivesMaxSpeed()
    {
        var api = Start("{\"NumDesiredPlayers\":0,\"MaxSpeed\":0.7}");
        api.Join("Ann");
        // A NumDesiredPlayers of zero must give MaxSpeed rather than the result of a division by
        // zero.
        Assert.Equal(0.7f, api.World.Calendar.CalendarSpeedMul);
    }
}

using System;
using Vintagestory.API.Common;
using Vintagestory.API.Server;

namespace PlayerScaledTime
{
    public class PlayerScaledTimeModSystem : ModSystem
    {
        private ICoreServerAPI _coreServer;

        private PlayerScaledTimeConfig Config;

        public override void StartServerSide(ICoreServerAPI api)
        {
            _coreServer = api;
            Config = api.LoadModConfig<PlayerScaledTimeConfig>("PlayerScaledTimeConfig.json");

            // if failed to load (null), create new one with default settings and save it
            if (Config == null)
            {
                Config = new PlayerScaledTimeConfig();
                api.StoreModConfig(Config, "PlayerScaledTimeConfig.json");
                Mod.Logger.Notification("[PlayerScaledTime] Created default config file.");
            }
            else
            {
                Mod.Logger.Notification("[PlayerScaledTime] Loaded config file.");
            }

            // Both events share one handler because the speed is recomputed from the whole online
            // count, not adjusted per event.
            api.Event.PlayerJoin += UpdateCalendar;
            api.Event.PlayerDisconnect += UpdateCalendar;
        }

        private void UpdateCalendar(IServerPlayer byPlayer)
        {
            var calendar = _coreServer.World.Calendar;
            var oldSpeed = calendar.CalendarSpeedMul;
            var numPlayers = _coreServer.World.AllOnlinePlayers.Length;
            // Speed grows linearly with online players and is capped at MaxSpeed. With 5 desired
            // and 0.5 max, 2 players give 0.5 * 2 / 5 = 0.2, and 8 players give 0.8, clamped to
            // 0.5. The double cast keeps 2 / 5 from truncating to 0 in integer division.
            var newSpeed = (float)Math.Min(
                Config.NumDesiredPlayers > 0
                // calculate the speed need to reach the desired time passage at the current number of players
                ? Config.MaxSpeed * ((double)numPlayers / Config.NumDesiredPlayers)
                // in case the num is negative or zero, just set to max speed
                : Config.MaxSpeed,
                // clamp to max speed
                Config.MaxSpeed
            );
            calendar.CalendarSpeedMul = newSpeed;
            Mod.Logger.Notification(
                "[PlayerScaledTime] Calendar speed updated.\n" +
                $"- Triggered by player: {byPlayer.PlayerName} (event: {(byPlayer.ConnectionState == EnumClientState.Playing ? "join" : "disconnect")})\n" +
                $"- Online players: {numPlayers}\n" +
                $"- Desired players for {Config.MaxSpeed} speed: {Config.NumDesiredPlayers}\n" +
                $"- Old speed: {oldSpeed:0.###}x\n" +
                $"- New speed (capped at {Config.MaxSpeed:0.###}x): {newSpeed:0.###}x"
            );
        }
    }
}

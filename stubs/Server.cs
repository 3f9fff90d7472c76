// Stand-in for the game server and its modding API: only what the mod calls, and the server's Main.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Vintagestory.API.Common;
using Vintagestory.API.Server;

namespace Vintagestory.API.Common
{
    public class Logger
    {
        public void Notification(string message) => Console.WriteLine(message);
    }

    public class Mod
    {
        public Logger Logger { get; } = new();
    }

    public abstract class ModSystem
    {
        public Mod Mod { get; } = new();

        public virtual void StartServerSide(ICoreServerAPI api)
        {
        }
    }
}

namespace Vintagestory.API.Server
{
    public enum EnumClientState
    {
        Offline,
        Playing
    }

    public class IServerPlayer
    {
        public string PlayerName { get; set; }
        public EnumClientState ConnectionState { get; set; }
    }

    public class Calendar
    {
        public float CalendarSpeedMul { get; set; } = 1;
    }

    public class World
    {
        public Calendar Calendar { get; } = new();
        public IServerPlayer[] AllOnlinePlayers { get; set; } = [];
    }

    public class ServerEvents
    {
        public Action<IServerPlayer> PlayerJoin;
        public Action<IServerPlayer> PlayerDisconnect;
    }

    public class ICoreServerAPI
    {
        public ServerEvents Event { get; } = new();
        public World World { get; } = new();

        /// <summary>
        /// The stub reads and writes ModConfig relative to the current working directory, unlike
        /// the game, which keeps mod configs in its own data folder; the tests rely on this by
        /// switching directories.
        /// </summary>
        public T LoadModConfig<T>(string filename)
        {
            var path = Path.Combine("ModConfig", filename);
            return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path)) : default;
        }

        public void StoreModConfig<T>(T config, string filename)
        {
            Directory.CreateDirectory("ModConfig");
            File.WriteAllText(Path.Combine("ModConfig", filename), JsonSerializer.Serialize(config));
        }

        public void Join(string name)
        {
            var player = new IServerPlayer { PlayerName = name, ConnectionState = EnumClientState.Playing };
            World.AllOnlinePlayers = [.. World.AllOnlinePlayers, player];
            Event.PlayerJoin?.Invoke(player);
        }

        public void Leave(string name)
        {
            foreach (var player in World.AllOnlinePlayers.Where(p => p.PlayerName == name))
            {
                World.AllOnlinePlayers = [.. World.AllOnlinePlayers.Where(p => p != player)];
                player.ConnectionState = EnumClientState.Offline;
                Event.PlayerDisconnect?.Invoke(player);
            }
        }
    }
}

public static class Server
{
    public static void Main(string[] args)
    {
        var api = new ICoreServerAPI();
        foreach (var type in Assembly.LoadFrom(args[0]).GetTypes().Where(t => t.IsSubclassOf(typeof(ModSystem))))
        {
            ((ModSystem)Activator.CreateInstance(type)).StartServerSide(api);
        }
        for (string line; (line = Console.ReadLine()) != null;)
        {
            if (line.StartsWith("join "))
            {
                api.Join(line[5..]);
            }
            else if (line.StartsWith("leave "))
            {
                api.Leave(line[6..]);
            }
        }
    }
}

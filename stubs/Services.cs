// Stand-in for the Unity Gaming Services SDKs (Unity.Services.Core, .Authentication, .Lobbies,
// .Relay): sign-in, lobbies and relay allocations kept in memory in this process, with no server;
// every call answers at once. It holds only the members the game and tests call.
#pragma warning disable CS1998 // the calls are awaitable for their callers but answer at once
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay.Models;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        public static Task InitializeAsync() => Task.CompletedTask;
    }
}

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();
        public string PlayerId { get; private set; }

        /// <summary>Signs in as a new anonymous player.</summary>
        public async Task SignInAnonymouslyAsync() => PlayerId = Guid.NewGuid().ToString("N");
    }
}

namespace Unity.Services.Lobbies
{
    public class LobbyServiceException : Exception
    {
        internal LobbyServiceException(string message) : base(message) { }
    }

    public static class Lobbies
    {
        public static LobbyService Instance => LobbyService.Instance;
    }

    /// <summary>Lobbies of the signed-in player and of the players signed in before.</summary>
    public class LobbyService
    {
        public static LobbyService Instance { get; } = new LobbyService();
        private readonly List<Lobby> _lobbies = new List<Lobby>();
        private readonly Dictionary<string, DateTime> _heartbeats = new Dictionary<string, DateTime>();
        private static string Me => AuthenticationService.Instance.PlayerId;

        public async Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options)
        {
            Player host = options.Player ?? new Player();
            host.Id = Me;
            var lobby = new Lobby
            {
                Id = Guid.NewGuid().ToString("N"), Name = lobbyName, MaxPlayers = maxPlayers, HostId = Me,
                IsPrivate = options.IsPrivate, Data = options.Data, Players = new List<Player> { host }
            };
            _lobbies.Add(lobby);
            return lobby;
        }

        /// <summary>Joins the first public lobby with room that the player is not in yet.</summary>
        public async Task<Lobby> QuickJoinLobbyAsync()
        {
            Lobby lobby = _lobbies.FirstOrDefault(l => !l.IsPrivate && l.Players.Count < l.MaxPlayers && l.Players.All(p => p.Id != Me))
                ?? throw new LobbyServiceException("No lobby to join");
            lobby.Players.Add(new Player { Id = Me });
            return lobby;
        }

        public async Task<Lobby> GetLobbyAsync(string lobbyId) => Find(lobbyId);

        public async Task<Lobby> UpdatePlayerAsync(string lobbyId, string playerId, UpdatePlayerOptions options)
        {
            Lobby lobby = Find(lobbyId);
            lobby.Players.First(p => p.Id == playerId).Data = options.Data;
            return lobby;
        }

        /// <summary>When the host leaves, host rights pass to the next player still in the lobby.</summary>
        public async Task RemovePlayerAsync(string lobbyId, string playerId)
        {
            Lobby lobby = Find(lobbyId);
            lobby.Players.RemoveAll(p => p.Id == playerId);
            if (lobby.HostId == playerId && lobby.Players.Count > 0) lobby.HostId = lobby.Players[0].Id;
        }

        /// <summary>Only the lobby's host may delete it.</summary>
        public async Task DeleteLobbyAsync(string lobbyId)
        {
            Lobby lobby = Find(lobbyId);
            if (lobby.HostId != Me) throw new LobbyServiceException("Only the host can delete the lobby");
            _lobbies.Remove(lobby);
        }

        public async Task SendHeartbeatPingAsync(string lobbyId) => _heartbeats[Find(lobbyId).Id] = DateTime.UtcNow;

        private Lobby Find(string lobbyId) =>
            _lobbies.FirstOrDefault(l => l.Id == lobbyId) ?? throw new LobbyServiceException("Lobby not found: " + lobbyId);
    }
}

namespace Unity.Services.Lobbies.Models
{
    public class Lobby
    {
        public string Id, Name, HostId;
        public int MaxPlayers;
        internal bool IsPrivate;
        public List<Player> Players;
        public Dictionary<string, DataObject> Data;
    }

    public class Player
    {
        internal string Id;
        public Dictionary<string, PlayerDataObject> Data;
    }

    public class DataObject
    {
        public enum VisibilityOptions { Public, Member, Private }
        internal VisibilityOptions Visibility;
        public string Value;

        public DataObject(VisibilityOptions visibility, string value)
        {
            Visibility = visibility;
            Value = value;
        }
    }

    public class PlayerDataObject
    {
        public enum VisibilityOptions { Public, Member, Private }
        internal VisibilityOptions Visibility;
        internal string Value;

        public PlayerDataObject(VisibilityOptions visibility, string value)
        {
            Visibility = visibility;
            Value = value;
        }
    }

    public class CreateLobbyOptions
    {
        public bool IsPrivate;
        public Player Player;
        public Dictionary<string, DataObject> Data;
    }

    public class UpdatePlayerOptions
    {
        public Dictionary<string, PlayerDataObject> Data;
    }
}

namespace Unity.Services.Relay
{
    /// <summary>Allocations on a relay at 127.0.0.1, each with its own port, and their join codes.</summary>
    public class RelayService
    {
        public static RelayService Instance { get; } = new RelayService();
        private readonly List<Allocation> _allocations = new List<Allocation>();
        private readonly Dictionary<string, Allocation> _joinCodes = new Dictionary<string, Allocation>();
        private readonly Random _random = new Random();

        public async Task<Allocation> CreateAllocationAsync(int maxConnections, string region = null)
        {
            var allocation = New<Allocation>(region ?? "local",
                new RelayServer { IpV4 = "127.0.0.1", Port = 7777 + _allocations.Count });
            _allocations.Add(allocation);
            return allocation;
        }

        public async Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            string code = new string(Enumerable.Range(0, 6).Select(_ => (char)('A' + _random.Next(26))).ToArray());
            _joinCodes[code] = _allocations.First(a => a.AllocationId == allocationId);
            return code;
        }

        /// <summary>A new allocation on the host's relay server, with the host's connection data.</summary>
        public async Task<JoinAllocation> JoinAllocationAsync(string joinCode)
        {
            Allocation host = _joinCodes.TryGetValue(joinCode, out Allocation a) ? a : throw new ArgumentException("Unknown join code: " + joinCode);
            JoinAllocation allocation = New<JoinAllocation>(host.Region, host.RelayServer);
            allocation.HostConnectionData = host.ConnectionData;
            return allocation;
        }

        private T New<T>(string region, RelayServer server) where T : Allocation, new()
        {
            var allocation = new T { AllocationId = Guid.NewGuid(), Region = region, RelayServer = server };
            allocation.AllocationIdBytes = allocation.AllocationId.ToByteArray();
            allocation.Key = new byte[16];
            allocation.ConnectionData = new byte[16];
            _random.NextBytes(allocation.Key);
            _random.NextBytes(allocation.ConnectionData);
            return allocation;
        }
    }
}

namespace Unity.Services.Relay.Models
{
    public class Allocation
    {
        public Guid AllocationId;
        public byte[] AllocationIdBytes, Key, ConnectionData;
        public string Region;
        public RelayServer RelayServer;
    }

    public class JoinAllocation : Allocation
    {
        public byte[] HostConnectionData;
    }

    public class RelayServer
    {
        public string IpV4;
        public int Port;
    }
}

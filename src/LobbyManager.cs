using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;


/// <summary>
/// Finds or creates a lobby, links it to a Relay allocation, and starts Netcode as client or host.
/// </summary>
public class LobbyManager : MonoBehaviour {
    private Lobby _joinedLobby;
    private UnityTransport _transport;
    private string _playerName;
    private string _playerId;
    /// <summary>
    /// Key of the lobby data entry that holds the Relay join code; host and joiners must use the
    /// same key.
    /// </summary>
    private String _joinKeyCode = "j";
    private string _bestRegion = null;// A region that we choose to join/host our lobby in
    private bool _isHost;
    [SerializeField] private IntVariable _playerDeaths;
    [SerializeField] private IntVariable _totalPlayers;
    [SerializeField] private GameEvent _lostEvent;
    [SerializeField] private GameEvent _doneLoadingEvent;

    /// <summary>
    /// Async void means an auth failure is not passed to any caller; the done-loading event is
    /// raised only after sign-in succeeds.
    /// </summary>
    private async void Awake() {
        //Get a reference to our transport
        _transport = FindAnyObjectByType<UnityTransport>();

        //Do authentication
        await Authenticate();

        // Do not reload the Lobby manager when a new scene is loaded. Always use the one that came with the first scene.
        DontDestroyOnLoad(gameObject);

        _doneLoadingEvent.Raise();
    }

    /// <summary>
    /// Services must be initialized before sign-in, and sign-in must finish before PlayerId can be
    /// read.
    /// </summary>
    private async Task Authenticate() {
        
        await UnityServices.InitializeAsync();
        await AuthenticationService.Instance.SignInAnonymouslyAsync();

        //Store the player id since we use it all over the place in this class
        _playerId = AuthenticationService.Instance.PlayerId;
    }

    /// <summary>
    /// The calls below are not awaited, since the object is already being destroyed.
    /// </summary>
    void OnDestroy() {
        // Delete the lobby on destroy and stop the coroutines as well
        StopAllCoroutines();
        if(_joinedLobby != null) {
            // The host deletes the whole lobby; other players just remove themselves.
            if(_joinedLobby.HostId == _playerId) {
                Lobbies.Instance.DeleteLobbyAsync(_joinedLobby.Id);
            } else {
                Lobbies.Instance.RemovePlayerAsync(_joinedLobby.Id, _playerId);
            }
        }
    }

    /// <summary>
    /// Refreshes the cached lobby snapshot; on a service error the old snapshot is kept.
    /// </summary>
    private async Task PollLobby() {
        try {
            _joinedLobby = await LobbyService.Instance.GetLobbyAsync(_joinedLobby.Id);
        } catch (LobbyServiceException e) {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Quick join is tried first; a new lobby is created only when quick join returns null.
    /// </summary>
    public async void CreateOrJoinLobby() {
        // have to reset these for changing lobbies
        _playerDeaths.Value = 0;
        _totalPlayers.Value = 0;

        Lobby lobby = await QuickJoinLobby();
        lobby ??= await CreateLobby();
        _joinedLobby = lobby;
    }

    /// <summary>
    /// Any failure, including no lobby found or a Relay error, returns null so that the caller
    /// creates a lobby.
    /// </summary>
    private async Task<Lobby> QuickJoinLobby() {
        //try to quick join a lobby. This will fail if we don't find any
        try {
            Lobby lobby = await Lobbies.Instance.QuickJoinLobbyAsync();

            //Turn the join code string into a join code object
            JoinAllocation a = await RelayService.Instance.JoinAllocationAsync(
                lobby.Data[_joinKeyCode].Value);

            //Set the details to the transport
            SetTransportAsClient(a);

            // Connect client
            NetworkManager.Singleton.StartClient();

            //save the region for future allocations
            _bestRegion = a.Region;

            //Set the player type as a client
            _isHost = false;

            _joinedLobby = lobby;
            await PollLobby();

            Debug.Log("Joined Lobby! LobbyId: " + lobby.Id + "Players: " +
                      lobby.Players.Count + "/" + lobby.MaxPlayers);

            return lobby;

        } catch (Exception) {
            Debug.Log("No lobbies available via quick join");
            return null;
        }
    }

    /// <summary>
    /// The client also needs the host connection data to reach the host through Relay.
    /// </summary>
    private void SetTransportAsClient(JoinAllocation a) {
        _transport.SetClientRelayData(
            a.RelayServer.IpV4,
            (ushort)a.RelayServer.Port,
            a.AllocationIdBytes,
            a.Key,
            a.ConnectionData,
            a.HostConnectionData);
    }

    /// <summary>
    /// Allocates a Relay slot for up to 10 players, publishes its join code in a public lobby, then
    /// starts hosting.
    /// </summary>
    private async Task<Lobby> CreateLobby() {
        try {
            // The region is null unless a previous allocation set it.
            Allocation a = await RelayService.Instance.CreateAllocationAsync(10, _bestRegion);

            string joinCode = await RelayService.Instance.GetJoinCodeAsync(a.AllocationId);

            // Our lobby settings
            CreateLobbyOptions options = new CreateLobbyOptions {
                IsPrivate = false,
                Player = GetPlayer(),
                Data = new Dictionary<string, DataObject> {
                    {
                        _joinKeyCode, new DataObject(
                            DataObject.VisibilityOptions.Public,
                            joinCode)
                    }
                }
            };

            Lobby lobby = await LobbyService.Instance.CreateLobbyAsync("LobbyName", 10, options);

            // Save the new allocation's region
            _bestRegion = a.Region;

            // Set player as a host
            _isHost = true;

            Debug.Log("Created Lobby! " + lobby.Name + ": MaxPlayers: " + lobby.MaxPlayers);

            // The heartbeat keeps the lobby from going inactive; it is sent every 15 real-time
            // seconds until coroutines stop.
            StartCoroutine(HandleLobbyHeartbeatCoroutine(lobby.Id, 15));

            // Relay data must be set on the transport before StartHost, or the host would not bind
            // through Relay.
            _transport.SetHostRelayData(
                a.RelayServer.IpV4,
                (ushort)a.RelayServer.Port,
                a.AllocationIdBytes,
                a.Key,
                a.ConnectionData);
            // Start as a host
            NetworkManager.Singleton.StartHost();

            return lobby;

        } catch (LobbyServiceException e) {
            Debug.LogException(e);
            return null;
        }
    }

    /// <summary>
    /// Loops until StopAllCoroutines; the ping tasks are never awaited, so their failures are not
    /// observed.
    /// </summary>
    static IEnumerator HandleLobbyHeartbeatCoroutine(string lobbyId, float waitTimeSeconds) {
        //this variant of WaitForSeconds is not affected by the timescale of the game
        WaitForSecondsRealtime delay = new WaitForSecondsRealtime(waitTimeSeconds);
        while(true) {
            Lobbies.Instance.SendHeartbeatPingAsync(lobbyId);
            yield return delay;
        }
    }

    /// <summary>
    /// Builds the player entry with a name visible to lobby members only.
    /// </summary>
    private Player GetPlayer() {
        return new Player {
            Data = new Dictionary<string, PlayerDataObject>() {
                { "PlayerName", new PlayerDataObject(
                    PlayerDataObject.VisibilityOptions.Member,
                    _playerName)
                }
            }
        };
    }

    private async void UpdatePlayerName(string newPlayerName) {
        _playerName = newPlayerName;
        await LobbyService.Instance.UpdatePlayerAsync(_joinedLobby.Id, AuthenticationService.Instance.PlayerId,
            new UpdatePlayerOptions {
                Data = new Dictionary<string, PlayerDataObject> {
                    {
                        "PlayerName", new PlayerDataObject(PlayerDataObject.VisibilityOptions.Member,
                            _playerName)
                    }
                }
            });
    }

    /// <summary>
    /// Removes this player, or deletes the lobby when hosting, and stops networking and heartbeats.
    /// </summary>
    public async void LeaveLobby() {
        //Leaves a lobby, clients and hosts both use this
        try {
            string playerId = AuthenticationService.Instance.PlayerId;

            // The host stays until it deletes the lobby below; once removed it would no longer be host.
            if(!_isHost) {
                await LobbyService.Instance.RemovePlayerAsync(_joinedLobby.Id, playerId);
            }

            NetworkManager.Singleton.Shutdown();

            Debug.Log("Left Lobby");

            StopAllCoroutines();

            //if we are host. delete the lobby.
            if(_isHost) {
                if(LobbyService.Instance != null) {
                    await LobbyService.Instance.DeleteLobbyAsync(_joinedLobby.Id);
                }
            }

        } catch (LobbyServiceException e) {
            Debug.Log("Failed to leave lobby");
            Debug.Log(e);
        }
    }
}

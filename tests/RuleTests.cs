/*
 * Checks the smaller rules the jobs depend on, such as event dispatch, float references, lose
 * counting, tint and boost icon cycling, host-only spawning, kill and despawn authority, ignored
 * clicks and boost limits, and joining someone else's lobby. Most tests start from Play or Host
 * and then call components directly or fire shared events, instead of playing through whole
 * rounds. The listener test is a theory that runs once as host and once as client.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void GameEventCallsOneListenerByIndexAndEachEnabledListenerOnce()
    {
        var gameEvent = new GameEvent();
        var calls = new List<int>();
        GameEventListener first = Listen(gameEvent, () => calls.Add(0));
        GameEventListener second = Listen(gameEvent, () => calls.Add(1));
        // Listeners join the event in the order they are enabled, so RaiseId(1) reaches only the
        // second one.
        gameEvent.RaiseId(1);
        Assert.Equal(new[] { 1 }, calls);

        // Registering the first listener again must not make it fire twice, and disabling the
        // second one keeps it silent, so Raise adds a single 0.
        gameEvent.RegisterListener(first);
        second.enabled = false;
        gameEvent.Raise();
        Assert.Equal(new[] { 1, 0 }, calls);
    }

    [Fact]
    public void FloatReferenceReadsTheConstantOrElseTheVariable()
    {
        var variable = new FloatVariable { Value = 5 };
        // When UseConstant keeps its default, the constant 2 is read; when it is set to false, the
        // variable's 5 is read instead.
        Assert.Equal(2, new FloatReference { ConstantValue = 2, Variable = variable }.Value);
        Assert.Equal(5, new FloatReference { UseConstant = false, ConstantValue = 2, Variable = variable }.Value);
    }

    [Fact]
    public void LostOnlyOnceDeathsReachThePlayerTotal()
    {
        Play();
        // With two players counted, the first death leaves the game running and only the second
        // one loads the cutscene.
        Scenes.TotalPlayers.Value = 2;
        Scenes.PlayerDeath.Raise();
        Run("wait 0.1");
        Assert.Equal("Game", Scene);
        Scenes.PlayerDeath.Raise();
        Run("wait 0.1");
        Assert.Equal("SpongebobCutscene", Scene);
    }

    [Fact]
    public void TintsWrapRoundAndBoostIconsGoOutFromTheThirdDown()
    {
        Play();
        var ui = Find<UIManager>();
        // Four tint changes reach purple, and a fifth wraps back to green.
        for (int i = 0; i < 4; i++) ui.ChangeGameTint();
        Assert.Equal(ui.PurpleTint, ui.UIPanel.color);
        ui.ChangeGameTint();
        Assert.Equal(ui.GreenTint, ui.UIPanel.color);

        Image[] icons = new[] { "_boost1", "_boost2", "_boost3" }.Select(name => Field<Image>(ui, name)).ToArray();
        // The icons are shown as a string of 1s and 0s, first to last, so "110" means the third
        // icon is off.
        string Lit() => string.Concat(icons.Select(icon => icon.enabled ? 1 : 0));
        ui.HandleBoost();
        Assert.Equal("110", Lit());
        ui.HandleBoost();
        // The fourth call, made after every icon is already off, must leave all three off.
        ui.HandleBoost();
        ui.HandleBoost();
        Assert.Equal("000", Lit());
    }

    [Fact]
    public void SpawnerSpawnsOnlyOnTheHostAndOnlyRandomBurstsFacingTheCentre()
    {
        Play();
        var spawner = Find<Spawner>();
        spawner.Data = new WaveData { SpawnPattern = "random", EnemiesPerBurst = 3 };
        // Before hosting, this call must spawn nothing, and after hosting the "line" pattern must
        // spawn nothing either, so the count stays at 0.
        spawner.SpawnEnemies();
        Run("press MenuManager.RaiseCreateOrJoinLobbyEvent");
        spawner.Data.SpawnPattern = "line";
        spawner.SpawnEnemies();
        Assert.Equal(0, Count("Enemy(Clone)"));

        spawner.Data.SpawnPattern = "random";
        spawner.SpawnEnemies();
        // Only the random pattern on the host spawns, and it spawns EnemiesPerBurst, here 3.
        Assert.Equal(3, Count("Enemy(Clone)"));
        Vector3 toCentre = (spawner.CenterStage.position - spawner.transform.position).normalized;
        // A spawned enemy's forward direction must point from the spawner to the centre stage.
        Assert.Equal(toCentre, Find<BasicEnemy>().transform.rotation * Vector3.forward);
    }

    [Theory, InlineData(true), InlineData(false)]
    public void EnemyKillsOnePlayerAndOnlyTheServerDespawnsPlayersOrKillsEnemies(bool server)
    {
        int deaths = 0;
        var death = new GameEvent();
        Listen(death, () => deaths++);
        GameObject player = Scenes.Prefab("Player", "Player");
        player.transform.position = new Vector3(50, 0, 0);
        player.AddComponent<Collider>();
        player.AddComponent<NetworkObject>();
        GameObject enemy = Scenes.Prefab("Enemy", "Enemy");
        enemy.AddComponent<Collider>();
        enemy.AddComponent<NetworkObject>();
        var basicEnemy = enemy.AddComponent<BasicEnemy>();
        (basicEnemy.MoveSpeed, basicEnemy.PlayerDeath) = (new FloatReference(), death);
        var network = new GameObject("NetworkManager");
        network.AddComponent<UnityTransport>();
        var manager = network.AddComponent<NetworkManager>();
        manager.PlayerPrefab = player;
        if (server) manager.StartHost(); else manager.StartClient();

        // Two players share the origin with one enemy, so that enemy touches both of them. A
        // second enemy and a player sit at z -3 and z 3, inside the wall's span of z -5 to 5 at x
        // 10.
        foreach (var (prefab, x, z) in new[] { (player, 0, 0), (player, 0, 0), (enemy, 0, 0), (enemy, 10, -3), (player, 10, 3) })
        {
            UnityEngine.Object.Instantiate(prefab, new Vector3(x, 0, z), Quaternion.identity);
        }
        var wall = new GameObject("Wall");
        wall.transform.position = new Vector3(10, 0, 0);
        wall.AddComponent<Collider>().size = new Vector3(1, 1, 10);
        wall.AddComponent<Kill>();
        // A single 0.1-second frame is enough for all these contacts to register.
        Engine.Frame(0.1f);

        // Only one death is raised, even though the enemy at the origin touches two players.
        Assert.Equal(1, deaths);
        // Only the server removes objects, so it ends with one player and one enemy fewer than the
        // client does.
        Assert.Equal(server ? 3 : 4, Count("Player(Clone)"));
        Assert.Equal(server ? 1 : 2, Count("Enemy(Clone)"));
    }

    [Fact]
    public void ClicksOffTheGroundDoNotMoveAndBoostsStopAtZeroWithNoneDuringAnother()
    {
        Host();
        var player = Find<PlayerController>();
        // The first click targets the player's own spot and the second lands off the ground, so
        // the player must not move.
        Run("click 0 0", "click 100 100", "wait 0.5");
        Assert.Equal(new Vector3(0, 0.5f, 0), player.transform.position);

        // The second press comes during the first boost and is ignored, so the count drops only
        // from 3 to 2.
        Run("key Space", "key Space");
        Assert.Equal(2, Scenes.PlayerData.boostCount);
        // Each 0.6-second wait lets a boost finish. The presses then take the count 2 to 1 to 0,
        // and the last press, made at zero, starts no boost, so the trail stays off.
        Run("wait 0.6", "key Space", "wait 0.6", "key Space", "wait 0.6", "key Space");
        Assert.Equal(0, Scenes.PlayerData.boostCount);
        Assert.False(player.GetComponent<TrailRenderer>().enabled);
    }

    [Fact]
    public async Task JoinsAnotherPlayersLobbyAsAClientWhosePlayerStillMoves()
    {
        await AuthenticationService.Instance.SignInAnonymouslyAsync();
        Allocation allocation = await RelayService.Instance.CreateAllocationAsync(10);
        string joinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);
        // The lobby stores the relay join code under the key "j" and is created before Host, so
        // find-match joins it as a client and does not host.
        Lobby lobby = await LobbyService.Instance.CreateLobbyAsync("Other", 10, new CreateLobbyOptions
        {
            Data = new Dictionary<string, DataObject> { ["j"] = new DataObject(DataObject.VisibilityOptions.Public, joinCode) }
        });
        try
        {
            Host();
            Assert.True(NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsHost);
            Assert.Equal(2, lobby.Players.Count);
            Run("click 3 2", "wait 1");
            Assert.Equal(new Vector3(3, 0.5f, 2), Find<PlayerController>().transform.position);
        }
        finally
        {
            lobby.HostId = AuthenticationService.Instance.PlayerId; // the other host's sign-in was replaced
            // The delete runs in finally, so the lobby is removed even when an assertion fails.
            await LobbyService.Instance.DeleteLobbyAsync(lobby.Id);
        }
    }
}

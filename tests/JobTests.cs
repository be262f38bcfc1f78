/*
 * Drives the game through whole jobs as a player would, from sign-in and the menu through hosting,
 * waves, movement, losing and the boss. Each test builds on the setup helpers inherited from
 * GameTest, feeds script lines such as waits, presses, clicks and keys to Run, and checks the
 * active scene, found components and shared counters in between.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Unity.Netcode;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job, from the start, as a player plays it.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void StartSignsInAndLoadsTheMainMenu()
    {
        // The player id is read before and after Start, and the two must differ, which shows that
        // Start signed in again.
        string before = AuthenticationService.Instance.PlayerId;
        Scenes.Start();
        Assert.NotEqual(before, AuthenticationService.Instance.PlayerId);
        Run("wait 0.1");
        Assert.Equal("MenuScreen", Scene);
    }

    [Fact]
    public void MainMenuLoopsMusicHoversQuitsAndPlays()
    {
        Scenes.Start();
        Run("wait 0.1", "press OnHoverScript.OnPointerEnter", "press MenuManager.Quit");
        var music = Find<MenuManager>().GetComponent<AudioSource>();
        Assert.True(music.isPlaying && music.loop);
        Assert.True(Find<OnHoverScript>().GetComponent<AudioSource>().isPlaying);
        Assert.True(Engine.QuitCalled);
        Run("press MenuManager.Play");
        Assert.Equal("Game", Scene);
    }

    [Fact]
    public async Task FindMatchHostsALobbyThroughTheRelayAndLeaveLobbyEndsIt()
    {
        // Console output is redirected into a writer so that the lobby and relay log lines can be
        // asserted after Host.
        var log = new StringWriter();
        Console.SetOut(log);
        Host();
        Assert.Contains("Created Lobby!", log.ToString());
        Assert.Contains("Host started through relay 127.0.0.1:", log.ToString());
        Assert.True(NetworkManager.Singleton.IsHost);
        Assert.NotNull(Find<PlayerController>());
        Assert.Equal(1, Scenes.TotalPlayers.Value);

        // A second player entry is added to the joined lobby before the lobby is left.
        Field<Lobby>(Find<LobbyManager>(), "_joinedLobby").Players.Add(new Player());
        Run("press LobbyManager.LeaveLobby");
        Assert.False(NetworkManager.Singleton.IsHost);
        Assert.Null(Find<PlayerController>());
        // After signing in again, quick join is expected to throw, showing that no open lobby is
        // left once the host leaves.
        await AuthenticationService.Instance.SignInAnonymouslyAsync();
        await Assert.ThrowsAsync<LobbyServiceException>(() => LobbyService.Instance.QuickJoinLobbyAsync());
    }

    [Fact]
    public void WavesSpawnEnemiesChangeRoundsBringTheBossAndWin()
    {
        Host();
        Run("click 9 9", "wait 3.5");
        Assert.NotNull(Find<BasicEnemy>());
        var ui = Find<UIManager>();
        GameObject boss = Find<SpawnerManager>().BossPrefab;
        // The round counter starts at zero while the text is one higher, so counter 1 shows
        // "Round: 2", and the first round change sets the blue tint.
        Until(() => Scenes.RoundCounter.Value == 1, 15);
        Assert.Equal("Round: 2", ui.RoundText.text);
        Assert.Equal(ui.BlueTint, ui.UIPanel.color);
        // The boss object held by the spawner becomes active by round counter 4, with the boss
        // music playing.
        Until(() => boss.activeSelf, 40);
        Assert.Equal(4, Scenes.RoundCounter.Value);
        Assert.True(Find<AudioManagerScript>().BossMusic.isPlaying);
        Until(() => Scene == "WinScreen", 20);
    }

    [Fact]
    public void PlayerMovesWhereClickedAndBoostsWithSpace()
    {
        Host();
        Run("click 3 2", "wait 1", "key Space");
        var player = Find<PlayerController>();
        // A click at 3 2 ends with the player at x 3 and z 2, at height 0.5, after one second.
        Assert.Equal(new Vector3(3, 0.5f, 2), player.transform.position);
        Assert.True(player.GetComponent<TrailRenderer>().enabled);
        // One boost turns off only the third boost icon, matching the "110" pattern checked in
        // RuleTests.
        Assert.False(Field<Image>(Find<UIManager>(), "_boost3").enabled);
        Assert.True(Find<AudioManagerScript>().Boost.isPlaying);
    }

    [Fact]
    public void LosingPlaysTheCutsceneThenTheLoseScreenWhichReturnsToTheMenu()
    {
        Host();
        var audio = Find<AudioManagerScript>();
        Until(() => Scenes.PlayerDeaths.Value > 0, 40);
        Assert.True(audio.AudioSource.isPlaying);
        Assert.Null(Find<PlayerController>());
        Run("wait 0.1");
        Assert.Equal("SpongebobCutscene", Scene);
        var video = Find<VideoPlayerUI>();
        Assert.True(video.videoPlayer.isPlaying);
        Assert.Same(video.videoPlayer.texture, video.rawImage.texture);
        // The cutscene must still be showing after 4.8 seconds and must give way to the lose
        // screen by 5.1 seconds.
        Run("wait 4.8");
        Assert.Equal("SpongebobCutscene", Scene);
        Run("wait 0.3");
        Assert.Equal("LoseScreen", Scene);
        Run("press LoadSceneManager.LoadMainMenu");
        Assert.Equal("MenuScreen", Scene);
    }

    [Fact]
    public void TheBossCirclesTheCentreAndKillsOnTouch()
    {
        Host();
        GameObject boss = Find<SpawnerManager>().BossPrefab;
        // The boss is switched on directly here, so the test does not wait through the rounds.
        boss.SetActive(true);
        Run("wait 0.5");
        Vector3 position = boss.transform.position;
        Assert.NotEqual(new Vector3(0, 0.5f, 3), position);
        // The boss must have left its start point yet stay 3 units from the origin in the x-z
        // plane, to three decimal places.
        Assert.Equal(3, Math.Sqrt(position.x * position.x + position.z * position.z), 3);
        // Clicking 3 0 sends the player onto the boss's circle of radius 3, so the two meet.
        Run("click 3 0");
        Until(() => Scenes.PlayerDeaths.Value > 0, 5);
    }
}

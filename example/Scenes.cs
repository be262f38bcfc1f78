using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The build list of the game's scenes, with the objects, fields and listeners that the engine's
/// scene files would hold, the assets they share, and the typed commands.
/// </summary>
public static class Scenes
{
    public const float FrameSeconds = 1 / 60f;
    public static GameEvent PlayerDeath, Boost, SpawnEnemies, NewRound, SpawnBoss, Lost, DoneLoading, CreateOrJoinLobby;
    public static IntVariable PlayerDeaths, TotalPlayers, WaveCounter, RoundCounter;
    public static FloatVariable EnemySpeed;
    public static PlayerData PlayerData;
    public static Rounds Rounds;

    /// <summary>Makes the assets, adds the scenes to the build list, loads the first and runs a frame.</summary>
    public static void Start()
    {
        PlayerDeath = new GameEvent();
        Boost = new GameEvent();
        SpawnEnemies = new GameEvent();
        NewRound = new GameEvent();
        SpawnBoss = new GameEvent();
        Lost = new GameEvent();
        DoneLoading = new GameEvent();
        CreateOrJoinLobby = new GameEvent();
        PlayerDeaths = new IntVariable();
        TotalPlayers = new IntVariable();
        WaveCounter = new IntVariable();
        RoundCounter = new IntVariable();
        EnemySpeed = new FloatVariable { Value = 4 };
        PlayerData = new PlayerData { movementSpeed = 5 };
        Rounds = new Rounds { ListOfRounds = new List<Waves>() };
        for (int round = 0; round < 5; round++)
        {
            var wave = new WaveData { WaveLengthSeconds = 4, DelayPerBurstSeconds = 1, EnemiesPerBurst = 3, SpawnPattern = "random" };
            Rounds.ListOfRounds.Add(new Waves { ListOfWaves = new List<WaveData> { wave, wave } });
        }
        Engine.AddScene("Loading", Loading);
        Engine.AddScene("MenuScreen", MenuScreen);
        Engine.AddScene("Game", Game);
        Engine.AddScene("WinScreen", () => new GameObject("WinScreen").AddComponent<LoadSceneManager>());
        Engine.AddScene("SpongebobCutscene", Cutscene);
        Engine.AddScene("LoseScreen", () => new GameObject("LoseScreen").AddComponent<LoadSceneManager>());
        SceneManager.LoadScene(0);
        Engine.Frame(FrameSeconds);
    }

    /// <summary>Runs one typed command: wait, click, key, press or look; anything else shows them.</summary>
    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float[] numbers = words.Skip(1)
            .Select(word => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
        bool numeric = !numbers.Any(float.IsNaN);
        switch (words.FirstOrDefault())
        {
            case "wait" when numeric && numbers.Length == 1:
                for (int i = 0; i < Math.Round(numbers[0] / FrameSeconds); i++) Engine.Frame(FrameSeconds);
                return;
            case "click" when numeric && numbers.Length == 2:
                Engine.Click(numbers[0], numbers[1]);
                break;
            case "key" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
                Engine.Press(key);
                break;
            case "press" when words.Length == 2 && Button(words[1], out object target) is MethodInfo method:
                method.Invoke(target, new object[method.GetParameters().Length]);
                break;
            case "look":
                Console.WriteLine(Engine.Look());
                return;
            default:
                Console.WriteLine("Commands: wait SECONDS | click X Z | key Space | press TYPE.METHOD (an active component) | look");
                return;
        }
        Engine.Frame(FrameSeconds);
    }

    /// <summary>The lobby manager's object, kept across scenes, and the network manager with the player prefab.</summary>
    static void Loading()
    {
        var lobbyObject = new GameObject("LobbyManager");
        LoadSceneManager loader = null;
        LobbyManager lobby = null;
        Listen(lobbyObject, DoneLoading, () => loader.LoadMainMenu());
        Listen(lobbyObject, CreateOrJoinLobby, () => lobby.CreateOrJoinLobby());
        loader = lobbyObject.AddComponent<LoadSceneManager>();
        lobby = Set(lobbyObject.AddComponent<LobbyManager>(), ("_playerDeaths", PlayerDeaths), ("_totalPlayers", TotalPlayers),
            ("_lostEvent", Lost), ("_doneLoadingEvent", DoneLoading));

        var marker = Prefab("TargetMarker", "Untagged");
        var player = Prefab("Player", "Player");
        player.transform.position = new Vector3(0, 0.5f, 0);
        player.AddComponent<Collider>();
        player.AddComponent<NetworkObject>();
        var controller = player.AddComponent<PlayerController>();
        controller.playerData = PlayerData;
        controller.Boost = Boost;
        controller.targetMarkerPrefab = marker;
        controller.PlayerCount = TotalPlayers;
        player.AddComponent<PlayerNetUpdate>();
        player.AddComponent<ClientNetworkTransform>();
        player.AddComponent<TrailRenderer>().enabled = false;

        var network = new GameObject("NetworkManager");
        network.AddComponent<UnityTransport>();
        network.AddComponent<NetworkManager>().PlayerPrefab = player;
    }

    static void MenuScreen()
    {
        Set(new GameObject("Menu").AddComponent<MenuManager>(), ("_createOrJoinLobbyEvent", CreateOrJoinLobby))
            .loopAudioClip = new AudioClip { name = "MenuMusic" };
        new GameObject("PlayButton").AddComponent<OnHoverScript>().Clip = new AudioClip { name = "Hover" };
    }

    static void Game()
    {
        new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 20, 0);
        At(new GameObject("Ground") { tag = "Ground" }, 0, -0.5f, 0).AddComponent<Collider>().size = new Vector3(30, 1, 30);
        var center = At(new GameObject("CenterStage"), 0, 1.5f, 0);

        var enemy = Prefab("Enemy", "Enemy");
        enemy.AddComponent<Collider>();
        enemy.AddComponent<NetworkObject>();
        var basicEnemy = enemy.AddComponent<BasicEnemy>();
        basicEnemy.MoveSpeed = new FloatReference { UseConstant = false, Variable = EnemySpeed };
        basicEnemy.PlayerDeath = PlayerDeath;

        var spawners = new List<Spawner>();
        foreach (var (name, x, z) in new[] { ("SpawnerNorth", 0, 12), ("SpawnerSouth", 0, -12), ("SpawnerEast", 12, 0), ("SpawnerWest", -12, 0) })
        {
            var spawner = At(new GameObject(name), x, 1.5f, z).AddComponent<Spawner>();
            spawner.BasicEnemyPrefab = enemy;
            spawner.CenterStage = center.transform;
            spawner.Size = x == 0 ? new Vector3(8, 0, 2) : new Vector3(2, 0, 8);
            Listen(spawner.gameObject, SpawnEnemies, spawner.SpawnEnemies);
            spawners.Add(spawner);
            var wall = At(new GameObject("Kill" + name.Substring(7)), x * 4 / 3, 1, z * 4 / 3);
            wall.AddComponent<Collider>().size = x == 0 ? new Vector3(40, 4, 1) : new Vector3(1, 4, 40);
            wall.AddComponent<Kill>();
        }

        var boss = At(new GameObject("Boss"), 0, 0.5f, 3);
        boss.SetActive(false);
        var bossManager = boss.AddComponent<BossManager>();
        bossManager.Boss = boss;
        bossManager.PlayerDeath = PlayerDeath;
        boss.AddComponent<Collider>().size = new Vector3(1.5f, 1, 1.5f);

        var ui = new GameObject("UIManager").AddComponent<UIManager>();
        ui.GreenTint = new Color(0, 1, 0, 0.3f);
        ui.BlueTint = new Color(0, 0, 1, 0.3f);
        ui.YellowTint = new Color(1, 1, 0, 0.3f);
        ui.RedTint = new Color(1, 0, 0, 0.3f);
        ui.PurpleTint = new Color(0.5f, 0, 0.5f, 0.3f);
        ui.RoundText = new GameObject("RoundText").AddComponent<TMP_Text>();
        ui.RoundCounter = RoundCounter;
        ui.UIPanel = new GameObject("Panel").AddComponent<Image>();
        Set(ui, ("_boost1", new GameObject("Boost1").AddComponent<Image>()), ("_boost2", new GameObject("Boost2").AddComponent<Image>()),
            ("_boost3", new GameObject("Boost3").AddComponent<Image>()));
        Listen(ui.gameObject, NewRound, ui.ChangeGameTint, ui.UpdateRoundCounterUI);

        var units = Set(new GameObject("UnitManager").AddComponent<UnitManager>(), ("_playerDeaths", PlayerDeaths),
            ("_totalPlayers", TotalPlayers), ("_lostEvent", Lost));

        var audioObject = new GameObject("AudioManager");
        var audio = audioObject.AddComponent<AudioManagerScript>();
        audio.AudioSource = Source(audioObject, "Death");
        audio.Boost = Source(audioObject, "Boost");
        audio.BossMusic = Source(audioObject, "BossMusic");
        Listen(audioObject, SpawnBoss, audio.PlayBossMusic);
        Listen(audioObject, PlayerDeath, audio.DeathSFX);
        Listen(units.gameObject, PlayerDeath, units.IncrementPlayerDeaths, units.CheckSurvivingPlayers);
        Listen(audioObject, Boost, ui.HandleBoost, audio.BoostSFX);

        var waves = new GameObject("SpawnerManager").AddComponent<SpawnerManager>();
        waves.RoundList = Rounds;
        waves.SpawnEnemies = SpawnEnemies;
        waves.NewRound = NewRound;
        waves.RoundStartDelay = new FloatReference { ConstantValue = 2 };
        waves.WaveCounter = WaveCounter;
        waves.RoundCounter = RoundCounter;
        waves.BossPrefab = boss;
        waves.SpawnBoss = SpawnBoss;
        (waves.SpawnerNorth, waves.SpawnerSouth, waves.SpawnerEast, waves.SpawnerWest) = (spawners[0], spawners[1], spawners[2], spawners[3]);
        waves.UIPanel = ui.UIPanel;

        Set(new GameObject("FindMatch").AddComponent<MenuManager>(), ("_createOrJoinLobbyEvent", CreateOrJoinLobby))
            .loopAudioClip = new AudioClip { name = "GameMusic" };
        var cutscene = new GameObject("CutsceneManager").AddComponent<CutsceneManager>();
        Listen(cutscene.gameObject, Lost, cutscene.LoadSpongebobVideo);
    }

    static void Cutscene()
    {
        var video = new GameObject("Video");
        var player = video.AddComponent<VideoPlayerUI>();
        player.videoPlayer = video.AddComponent<VideoPlayer>();
        player.rawImage = video.AddComponent<RawImage>();
        new GameObject("Cutscene").AddComponent<cutscript>();
    }

    /// <summary>The public method of TYPE.METHOD, and the first active TYPE component to call it on.</summary>
    static MethodInfo Button(string name, out object target)
    {
        string[] parts = name.Split('.');
        Type type = parts.Length == 2 ? typeof(MenuManager).Assembly.GetType(parts[0]) : null;
        bool component = type != null && typeof(Component).IsAssignableFrom(type);
        target = component ? typeof(UnityEngine.Object).GetMethod("FindAnyObjectByType").MakeGenericMethod(type).Invoke(null, null) : null;
        return target == null ? null : type.GetMethod(parts[1]);
    }

    /// <summary>An inactive object that never wakes, for Instantiate to copy.</summary>
    public static GameObject Prefab(string name, string tag)
    {
        var prefab = new GameObject(name) { tag = tag };
        prefab.SetActive(false);
        return prefab;
    }

    static GameObject At(GameObject gameObject, float x, float y, float z)
    {
        gameObject.transform.position = new Vector3(x, y, z);
        return gameObject;
    }

    static AudioSource Source(GameObject gameObject, string clip)
    {
        var source = gameObject.AddComponent<AudioSource>();
        source.clip = new AudioClip { name = clip };
        return source;
    }

    static void Listen(GameObject gameObject, GameEvent gameEvent, params UnityAction[] calls)
    {
        var listener = gameObject.AddComponent<GameEventListener>();
        listener.Event = gameEvent;
        listener.Response = new UnityEvent();
        foreach (UnityAction call in calls) listener.Response.AddListener(call);
    }

    /// <summary>Sets private serialized fields, as the engine's scene loader does.</summary>
    static T Set<T>(T component, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
        {
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
        }
        return component;
    }
}

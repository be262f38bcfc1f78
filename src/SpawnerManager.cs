using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives waves and rounds with timers and tells a random spawner to spawn a burst at each delay.
/// </summary>
public class SpawnerManager : MonoBehaviour
{
    public Rounds RoundList;
    public GameEvent SpawnEnemies;
    public GameEvent NewRound;
    public FloatReference RoundStartDelay;
    public IntVariable WaveCounter;
    public IntVariable RoundCounter;
    public GameObject BossPrefab;
    public GameEvent SpawnBoss;

    public Spawner SpawnerNorth;
    public Spawner SpawnerSouth;
    public Spawner SpawnerEast;
    public Spawner SpawnerWest;

    public Image UIPanel;

    
    private Waves _waveList;
    private float _timeToTriggerNextBurst;
    private float _timeToStartWave;
    private float _timeToEndWave;
    private bool _waveStarted;
    private bool _wonTheGame;
    // Start is called before the first frame update
    void Start()
    {
        // The counters are shared assets, so they must be reset on every scene start.
        WaveCounter.Value = 0; // always make sure it is 0 incase we go back to main menu
        RoundCounter.Value = 0;
        _waveStarted = false;
        _wonTheGame = false;
        
        // Set up timers.
        _waveList = RoundList.ListOfRounds[0];
        ResetWaveTimer();
        ResetWaveStartDelayTimer();
        ResetWaveEndTimer();
        
        //load the initial spawner data into the spawners
        LoadNewWaveDataToSpawners();

        Debug.Log("Game Setup Finished. Starting Wave: 1");
    }

    // Update is called once per frame
    void Update()
    {
        // Alternates between a running wave and a delay before the next one.
        if (_waveStarted) // Wave is running
        {
            if (Time.time >= _timeToTriggerNextBurst) // If the wave has started, and we meet the Delay Per Burst, spawn another burst
            {
                // The index picks a listener, so four spawners must be registered.
                SpawnEnemies.RaiseId(Random.Range(0, 4));
                ResetWaveTimer(); // reset timer for next burst
            }

            if (Time.time >= _timeToEndWave) // if the wave is over, stop it and prepare for the next wave
            {
                _waveStarted = false;
                
                // Counters must advance before the spawners reload, so they get the next wave's
                // data.
                IncrementCounters(); 
                ResetWaveStartDelayTimer();

                LoadNewWaveDataToSpawners();

                Debug.Log("WAVE OVER. Starting Wave:" + (WaveCounter.Value + 1));
            }
        }
        
        else  if (Time.time >= _timeToStartWave) // if the timer is equal to or greater than the specified time... start the wave
        {
            // Winning is checked only once the next start delay ends.
            if (_wonTheGame)
            {
                WinGame();
            }
            
            _waveStarted = true; // start the wave
            ResetWaveEndTimer(); // start timer for wave end
        }
    }

    private void IncrementCounters()
    {
        WaveCounter.Value++; // Increment how many times we have completed a wave
        
        // The last wave of a round resets the wave counter to 0 and moves to the next round.
        if (WaveCounter.Value >= _waveList.ListOfWaves.Count) // if Wave Counter equals or exceeds the amount of waves in a round
        {
            RoundCounter.Value++;
            WaveCounter.Value = 0;
            if (RoundCounter.Value < RoundList.ListOfRounds.Count)
            {
                _waveList = RoundList.ListOfRounds[RoundCounter.Value];
            }
            
            NewRound.Raise();
            
            // The boss starts when the round counter reaches 4, that is the fifth round.
            if (RoundCounter.Value == 4) // if on last round
            {
                StartBossWave();
            }
            Debug.Log("End of Round. Starting Round " + (RoundCounter.Value + 1));
        }
        
        // Past the last round _waveList stays on the final round, so indexing stays valid until
        // the win.
        if (RoundCounter.Value >= RoundList.ListOfRounds.Count)
        {
            _wonTheGame = true;
        }
    }

    private void WinGame()
    {
        Debug.Log("You got to the end of the list of rounds. YOU WON!");
        
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    private void StartBossWave()
    {
        Debug.Log("Starting Boss Wave");
        SpawnBoss.Raise();
        BossPrefab.SetActive(true);
    }
    
       
    /// <summary>
    /// Sets the next burst time from the current wave's delay, e.g. 2 s after now.
    /// </summary>
    private void ResetWaveTimer()
    {
        _timeToTriggerNextBurst = Time.time + _waveList.ListOfWaves[WaveCounter.Value].DelayPerBurstSeconds;
    }

    private void ResetWaveStartDelayTimer()
    {
        _timeToStartWave = Time.time + RoundStartDelay.Value;
    }
    private void ResetWaveEndTimer()
    {
        _timeToEndWave = Time.time + _waveList.ListOfWaves[WaveCounter.Value].WaveLengthSeconds;
    }

    /// <summary>
    /// All four spawners share the same wave data.
    /// </summary>
    private void LoadNewWaveDataToSpawners()
    {
        SpawnerNorth.Data = _waveList.ListOfWaves[WaveCounter.Value];
        SpawnerEast.Data = _waveList.ListOfWaves[WaveCounter.Value];
        SpawnerSouth.Data = _waveList.ListOfWaves[WaveCounter.Value];
        SpawnerWest.Data = _waveList.ListOfWaves[WaveCounter.Value];
    }
}

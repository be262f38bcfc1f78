/*
 * Asset describing one wave: its length, seconds between bursts, enemies per burst, enemy types
 * and pattern name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class WaveData : ScriptableObject
{
    public float WaveLengthSeconds;
    public float DelayPerBurstSeconds;
    public int EnemiesPerBurst;

    public List<string> EnemyTypes;

    public string SpawnPattern;
}

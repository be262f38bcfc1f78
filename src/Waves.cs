/*
 * Asset listing, in order, the wave definitions of one round.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class Waves : ScriptableObject
{
    public List<WaveData> ListOfWaves;
}

/*
 * Asset listing, in order, the Waves sets that make up each round.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class Rounds : ScriptableObject
{
    public List<Waves> ListOfRounds;
}

/*
 * Asset holding one int that components share, for example as a counter.
 */
using UnityEngine;

[CreateAssetMenu]
public class IntVariable : ScriptableObject
{
    public int Value;
}

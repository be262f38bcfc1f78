/*
 * Asset holding one float that components share by reference.
 */
using UnityEngine;

[CreateAssetMenu]
public class FloatVariable : ScriptableObject
{
    public float Value;
}

using UnityEngine;

/// <summary>
/// Shared asset holding movement and boost tuning for every player that uses it.
/// </summary>
[CreateAssetMenu]
public class PlayerData : ScriptableObject
{
    public float movementSpeed;
    public float boostMultiplier = 2f; // Multiplier for speed boost
    public float boostDuration = 0.5f; // Duration of the speed boost
    public int boostCount = 3; // Number of boosts remaining
}

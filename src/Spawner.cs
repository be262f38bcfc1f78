using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Host-only spawner that places bursts inside a box and aims the enemies at the stage center.
/// </summary>
public class Spawner : NetworkBehaviour
{
    public GameObject BasicEnemyPrefab;
    public Transform CenterStage;
    public Vector3 Size;
    
    public WaveData Data;
    
    public void SpawnEnemies()
    {
        // Only the host may spawn network objects.
        if (!IsHost)
        {
            return;
        }
        // Only "random" spawns anything; other patterns spawn nothing.
        switch (Data.SpawnPattern)
        {
            case "random":
                for (int i = 0; i < Data.EnemiesPerBurst; i++)
                {
                    Vector3 direction = CenterStage.position - this.transform.position;
                    // With a size of 10 on x, the offset runs from -5 to 5; y is fixed 1 below the
                    // spawner.
                    Vector3 spawnPos = transform.position + new Vector3( // Find a random z and x position to spawn within the square x/z size.
                        Random.Range(-Size.x / 2, Size.x / 2), -1, Random.Range(-Size.z / 2, Size.z / 2));
                    
                    GameObject enemy = Instantiate(BasicEnemyPrefab, spawnPos, Quaternion.identity); // Spawn Enemy;
                    enemy.transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
                    // Spawn replicates the enemy to clients; its rotation must be set first.
                    enemy.GetComponent<NetworkObject>().Spawn();
                }
                break;
            
            case "line":
                break;
            
            case "cross":
                break;
        }
    }
    
    private void OnDrawGizmosSelected() // Draws a red cube in the scene view to specify the size of the spawning area
    {
        Gizmos.color = new Color(1,0,0,0.5f);
        Gizmos.DrawCube(transform.position, Size);
    }
}

/*
 * Moves an enemy forward along its own facing each frame at the referenced speed. When it touches
 * a Player, it raises the death event, and the server despawns that player.
 */
using Unity.Netcode;
using UnityEngine;

public class BasicEnemy : NetworkBehaviour
{
    public FloatReference MoveSpeed;
    public GameEvent PlayerDeath;
    [SerializeField] private bool alreadyKilled;


    private void Update()
    {
        transform.Translate(Vector3.forward * MoveSpeed.Value * Time.deltaTime);
    }

    private void OnTriggerEnter(Collider other)
    {     
        if (other.gameObject.CompareTag("Player") && !alreadyKilled)
        {
            PlayerDeath.Raise();

            if (IsServer)
            {
                other.GetComponent<NetworkObject>().Despawn(true);
            }
            // Set only after a Player hit, so each enemy raises the death event at most once.
            alreadyKilled = true;
        }
    }
}

/*
 * On the server only, despawns any Enemy-tagged object that enters this trigger.
 */
using Unity.Netcode;
using UnityEngine;

public class Kill : NetworkBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Enemy") && IsServer)
        {
            other.GetComponent<NetworkObject>().Despawn(true);
        }
    }
}

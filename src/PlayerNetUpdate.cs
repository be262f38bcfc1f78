using Unity.Netcode;
using Unity.Collections;
using System;
using UnityEngine;


/// <summary>
/// Syncs position and rotation by hand, with the owner writing values and all other peers copying
/// them.
/// </summary>
public class PlayerNetUpdate: NetworkBehaviour
{
    // Creates network variables which are synchronized across the network
    private readonly NetworkVariable<Vector3> _netPos = new NetworkVariable<Vector3>(default,
        NetworkVariableReadPermission.Everyone,
        NetworkVariableWritePermission.Owner);
    private readonly NetworkVariable<Quaternion> _netRot = new NetworkVariable<Quaternion>(default,
        NetworkVariableReadPermission.Everyone,
        NetworkVariableWritePermission.Owner);
    
    void Update()
    {
        // Only the person who owns the Network Object can update the transform.
        // Everyone else only receives it
        if(IsOwner)
        {
            _netPos.Value = transform.position;
            _netRot.Value = transform.rotation;
        }
        else
        {
            transform.position = _netPos.Value;
            transform.rotation = _netRot.Value;
        }
    }
}

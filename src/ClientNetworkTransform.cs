using UnityEngine;
using Unity.Netcode.Components;

/// <summary>
/// NetworkTransform that lets the owning client move its own object.
/// </summary>
public class ClientNetworkTransform : NetworkTransform
{
    // Gives transform authority to the owner instead of the server.
    protected override bool OnIsServerAuthoritative()
    {
        return false;
    }
}

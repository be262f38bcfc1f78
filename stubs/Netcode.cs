// Stand-in for Netcode for GameObjects (Unity.Netcode, .Components, .Transports.UTP): one process is
// one peer, with no remote host and no wire. It holds only the members the game and tests call.
using System.Linq;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace Unity.Collections { }

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }
        public GameObject PlayerPrefab;
        public bool IsServer { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsClient { get; private set; }
        private GameObject _player;

        private void Awake()
        {
            Singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            if (Singleton == this) Singleton = null;
        }

        public bool StartHost() => Launch(true);

        public bool StartClient() => Launch(false);

        /// <summary>Spawns the local player in the active scene (the host's spawn of it, for a client too).</summary>
        private bool Launch(bool host)
        {
            UnityTransport transport = GetComponent<UnityTransport>();
            Debug.Log((host ? "Host" : "Client") + " started through relay " + transport.address + ":" + transport.port);
            IsServer = IsHost = host;
            IsClient = true;
            _player = Instantiate(PlayerPrefab);
            _player.GetComponent<NetworkObject>().Spawn();
            return true;
        }

        public void Shutdown()
        {
            IsServer = IsHost = IsClient = false;
            _player?.GetComponent<NetworkObject>().Despawn(true);
            _player = null;
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        internal bool spawned;

        public void Spawn()
        {
            spawned = true;
            foreach (NetworkBehaviour behaviour in gameObject.components.OfType<NetworkBehaviour>()) behaviour.OnNetworkSpawn();
        }

        public void Despawn(bool destroy = true)
        {
            spawned = false;
            if (destroy) Engine.Destroy(gameObject);
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool IsServer => NetworkManager.Singleton?.IsServer ?? false;
        public bool IsHost => NetworkManager.Singleton?.IsHost ?? false;
        /// <summary>True when this process spawned the object.</summary>
        public bool IsOwner => GetComponent<NetworkObject>()?.spawned ?? false;
        public virtual void OnNetworkSpawn() { }
    }

    public enum NetworkVariableReadPermission { Everyone, Owner }

    public enum NetworkVariableWritePermission { Server, Owner }

    public class NetworkVariable<T>
    {
        public T Value;

        public NetworkVariable(T value = default,
            NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            Value = value;
        }
    }
}

namespace Unity.Netcode.Components
{
    /// <summary>The peer with authority records the transform each frame; any other has it put back.</summary>
    public class NetworkTransform : NetworkBehaviour
    {
        private Vector3 _position;
        private Quaternion _rotation;

        protected virtual bool OnIsServerAuthoritative() => true;

        public override void OnNetworkSpawn() => Record();

        private void Update()
        {
            if (OnIsServerAuthoritative() ? IsServer : IsOwner)
            {
                Record();
                return;
            }
            transform.position = _position;
            transform.rotation = _rotation;
        }

        private void Record()
        {
            _position = transform.position;
            _rotation = transform.rotation;
        }
    }
}

namespace Unity.Netcode.Transports.UTP
{
    /// <summary>Keeps the relay data it is given.</summary>
    public class UnityTransport : MonoBehaviour
    {
        internal string address;
        internal ushort port;
        internal byte[] allocationId, key, connectionData, hostConnectionData;

        public void SetHostRelayData(string ipAddress, ushort port, byte[] allocationIdBytes, byte[] key, byte[] connectionData) =>
            SetClientRelayData(ipAddress, port, allocationIdBytes, key, connectionData, null);

        public void SetClientRelayData(string ipAddress, ushort port, byte[] allocationIdBytes, byte[] key, byte[] connectionData, byte[] hostConnectionData)
        {
            address = ipAddress;
            this.port = port;
            allocationId = allocationIdBytes;
            this.key = key;
            this.connectionData = connectionData;
            this.hostConnectionData = hostConnectionData;
        }
    }
}

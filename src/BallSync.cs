/*
 * Each ball's state travels as message 60, with the ball's netId so one handler serves every ball.
 * FixedUpdate sends it, OnServerState checks and relays it, and OnClientState stores it. Update
 * then applies the stored state once.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Keeps the LAN ball the same on every device: the device holding the ball's authority (see
/// BallAuthority) sends its position, rotation and velocities every SendInterval; the host relays
/// them to all clients, and the others take them over. Right after the authority changes
/// (canInterpolate) the ball glides to the new owner's state instead of jumping.
/// </summary>
public class BallSync : NetworkBehaviour
{
    public const short BallStateMsg = 60;
    public float SendInterval = 0.05f, LerpSpeed = 10f;
    public bool canInterpolate;
    Rigidbody rb;
    /// <summary>
    /// Latest received state not yet applied; null means nothing is pending.
    /// </summary>
    BallState target;
    float nextSend;

    public class BallState : MessageBase
    {
        public uint netId;
        public Vector3 position, velocity, angularVelocity;
        public Quaternion rotation;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32(netId);
            writer.Write(position);
            writer.Write(rotation);
            writer.Write(velocity);
            writer.Write(angularVelocity);
        }

        /// <summary>
        /// Fields must be read in the same order Serialize writes them, or every value after the
        /// first mismatch is misread.
        /// </summary>
        public override void Deserialize(NetworkReader reader)
        {
            netId = reader.ReadPackedUInt32();
            position = reader.ReadVector3();
            rotation = reader.ReadQuaternion();
            velocity = reader.ReadVector3();
            angularVelocity = reader.ReadVector3();
        }
    }

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    public override void OnStartServer()
    {
        NetworkServer.RegisterHandler(BallStateMsg, OnServerState);
    }

    public override void OnStartClient()
    {
        if (NetworkManager.singleton && NetworkManager.singleton.client != null)
            NetworkManager.singleton.client.RegisterHandler(BallStateMsg, OnClientState);
    }

    void FixedUpdate()
    {
        // nextSend throttles sending: with SendInterval 0.05 that is about 20 messages a second.
        if (!hasAuthority || Time.time < nextSend)
            return;
        nextSend = Time.time + SendInterval;
        BallState s = new BallState { netId = netId.Value, position = transform.position, rotation = transform.rotation };
        if (rb)
        {
            s.velocity = rb.velocity;
            s.angularVelocity = rb.angularVelocity;
        }
        // The host sends to everyone directly; a client sends to the host, which relays it in
        // OnServerState.
        if (isServer)
            NetworkServer.SendToAll(BallStateMsg, s);
        else
            NetworkManager.singleton.client.Send(BallStateMsg, s);
    }

    void OnServerState(NetworkMessage msg)
    {
        BallState s = msg.ReadMessage<BallState>();
        // Ignores states for other balls, from connections that do not own the ball's authority,
        // or while the host owns it. !this drops calls reaching a destroyed component.
        if (!this || s.netId != netId.Value || msg.conn != GetComponent<NetworkIdentity>().clientAuthorityOwner || hasAuthority)
            return;
        target = s;
        NetworkServer.SendToAll(BallStateMsg, s);
    }

    void OnClientState(NetworkMessage msg)
    {
        BallState s = msg.ReadMessage<BallState>();
        // The host took the state already in OnServerState, so its own copy of the relay is
        // skipped.
        if (this && !isServer && s.netId == netId.Value && !hasAuthority)
            target = s;
    }

    void Update()
    {
        if (target == null)
            return;
        if (canInterpolate)
        {
            // With deltaTime 0.016 and LerpSpeed 10, t is 0.16, so each frame closes 16% of the
            // remaining gap.
            float t = Mathf.Clamp01(Time.deltaTime * LerpSpeed);
            transform.position = Vector3.Lerp(transform.position, target.position, t);
            transform.rotation = Quaternion.Slerp(transform.rotation, target.rotation, t);
            if (Vector3.Distance(transform.position, target.position) > 0.1f)
                return;
            canInterpolate = false;
        }
        transform.position = target.position;
        transform.rotation = target.rotation;
        if (rb)
        {
            rb.velocity = target.velocity;
            rb.angularVelocity = target.angularVelocity;
        }
        // Cleared so each state is applied once and local physics runs between messages.
        target = null;
    }
}

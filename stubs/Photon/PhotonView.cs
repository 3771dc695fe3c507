// Stand-in for PUN's PhotonView (a networked object: id, owner, RPCs to the [PunRPC] methods of its components)
// and Photon.MonoBehaviour (a behaviour with a photonView property).
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    public int viewID;
    public int ownerId;
    internal bool instantiated;

    void Awake() { if (viewID == 0) viewID = ++PhotonNetwork.sceneViewIds; }

    /// <summary>The player owning this view, null for a scene object or an owner not in the room.</summary>
    public PhotonPlayer owner { get { return PhotonNetwork.FindPlayer(ownerId); } }
    public bool isMine { get { PhotonPlayer o = owner; return o != null ? o.IsLocal : PhotonNetwork.isMasterClient; } }

    public void TransferOwnership(int newOwnerId) { ownerId = newOwnerId; }
    public void TransferOwnership(PhotonPlayer newOwner) { ownerId = newOwner.ID; }

    /// <summary>Sends an RPC (logged in PhotonNetwork.sentRpcs); targets that include this client run it here.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.inRoom) { Debug.LogError("RPC " + methodName + " not sent: not in a room"); return; }
        PhotonNetwork.sentRpcs.Add(new PhotonNetwork.SentRpc { viewID = viewID, method = methodName, target = target, args = parameters });
        if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient)
            Execute(methodName, parameters);
        else if (target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer)
            PhotonNetwork.Later(() => { if (this) Execute(methodName, parameters); });
    }

    /// <summary>Stand-in: another player in the room sends this view an RPC; it runs on the next frame.</summary>
    public void RpcFrom(PhotonPlayer sender, string methodName, params object[] parameters)
    {
        if (sender.room == null || sender.room != PhotonNetwork.current) { Debug.LogError("RpcFrom: " + sender + " is not in this room"); return; }
        PhotonNetwork.Later(() => { if (this) Execute(methodName, parameters); });
    }

    void Execute(string methodName, object[] args)
    {
        bool found = false;
        foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            for (System.Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true) || m.GetParameters().Length != args.Length) continue;
                    found = true;
                    try { m.Invoke(mb, args); }
                    catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                }
        if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no [PunRPC] method " + methodName + " taking " + args.Length + " argument(s)");
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}

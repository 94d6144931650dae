// Stand-in for Photon PUN classic's PhotonView, Photon.MonoBehaviour and Photon.PunBehaviour (network not
// rebuilt): RPCs run at once on this process's player when it is a target; views that are mine are
// serialised through a writing PhotonStream that nobody reads.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView pvCache;
        public PhotonView photonView
        {
            get { if (pvCache == null) pvCache = PhotonView.Get(this); return pvCache; }
        }
    }

    // Every callback PUN classic raises by name, as overridable no-ops.
    public class PunBehaviour : Photon.MonoBehaviour
    {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonMaxCccuReached() { }
        public virtual void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
        public virtual void OnUpdatedFriendList() { }
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    internal static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

    public int ownerId;
    public byte group;
    public int prefix = -1;
    public Component observed;
    public List<Component> ObservedComponents = new List<Component>();
    public ViewSynchronization synchronization = ViewSynchronization.UnreliableOnChange;
    public object[] instantiationData { get; set; }
    internal bool isRuntimeInstantiated;
    private int viewIdField;

    public int viewID
    {
        get { return viewIdField; }
        set
        {
            if (viewIdField != 0 && views.TryGetValue(viewIdField, out PhotonView old) && ReferenceEquals(old, this)) views.Remove(viewIdField);
            viewIdField = value;
            ownerId = value / PhotonNetwork.MAX_VIEW_IDS;
            if (value != 0) { views[value] = this; PhotonNetwork.EnsurePump(); }
        }
    }

    // Sets the id without registering the view (used on a prefab while it is copied).
    internal void SetIdQuietly(int id) { viewIdField = id; ownerId = id / PhotonNetwork.MAX_VIEW_IDS; }

    public int CreatorActorNr { get { return viewIdField / PhotonNetwork.MAX_VIEW_IDS; } }
    public bool isSceneView { get { return CreatorActorNr == 0; } }
    public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }
    public int OwnerActorNr { get { return ownerId; } }
    public bool isOwnerActive { get { return ownerId != 0 && owner != null; } }
    public bool isMine
    {
        get { return ownerId == PhotonNetwork.player.ID || (!isOwnerActive && PhotonNetwork.isMasterClient); }
    }

    private void Awake()
    {
        // Views placed in a scene get a scene view id (owner 0), as the editor would have given them.
        if (viewIdField == 0 && !PhotonNetwork.instantiating) viewID = PhotonNetwork.AllocateViewID(0);
        else if (viewIdField != 0) views[viewIdField] = this;
        PhotonNetwork.EnsurePump();
    }

    private void OnDestroy()
    {
        if (viewIdField != 0 && views.TryGetValue(viewIdField, out PhotonView v) && ReferenceEquals(v, this)) views.Remove(viewIdField);
    }

    public static PhotonView Get(Component component)
    {
        if (component == null) return null;
        PhotonView v = component.GetComponent<PhotonView>();
        return v != null ? v : component.GetComponentInParent<PhotonView>();
    }
    public static PhotonView Get(GameObject gameObj) { return gameObj == null ? null : Get(gameObj.transform); }
    public static PhotonView Find(int viewID)
    {
        return views.TryGetValue(viewID, out PhotonView v) && v != null ? v : null;
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!CanSendRpc(methodName)) return;
        // The only player in this process is the local one (and the master): it is a target unless the
        // call goes to the others only.
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
        // AllViaServer and AllBufferedViaServer also run at once here, while PUN sends them to the
        // server and runs them locally only when the server sends them back. The buffered targets
        // store nothing for players who join later, unlike PUN's server buffer.
        ExecuteRpc(methodName, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (!CanSendRpc(methodName)) return;
        if (targetPlayer == null) { Debug.LogError("RPC \"" + methodName + "\": target player is null."); return; }
        // A call to any player who is not local is dropped without a message, while PUN sends it
        // to that player's client.
        if (targetPlayer.IsLocal) ExecuteRpc(methodName, parameters);
    }

    private bool CanSendRpc(string methodName)
    {
        if (!PhotonNetwork.connected) { Debug.LogError("Cannot send RPC \"" + methodName + "\" while not connected (connect or use offline mode)."); return false; }
        if (!PhotonNetwork.inRoom) { Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" is not executed."); return false; }
        return true;
    }

    private static readonly Dictionary<(Type, string), List<MethodInfo>> rpcCache = new Dictionary<(Type, string), List<MethodInfo>>();

    private static List<MethodInfo> RpcMethods(Type type, string name)
    {
        if (rpcCache.TryGetValue((type, name), out List<MethodInfo> list)) return list;
        list = new List<MethodInfo>();
        for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == name && m.IsDefined(typeof(PunRPC), true) && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
        rpcCache[(type, name)] = list;
        return list;
    }

    private void ExecuteRpc(string methodName, object[] args)
    {
        args = args ?? new object[0];
        var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this);
        int called = 0;
        foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (mb == null) continue;
            foreach (MethodInfo m in RpcMethods(mb.GetType(), methodName))
            {
                object[] callArgs = MatchRpcArgs(m.GetParameters(), args, info);
                if (callArgs == null) continue;
                called++;
                try { m.Invoke(m.IsStatic ? null : mb, callArgs); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                break;
            }
        }
        if (called == 0)
        {
            var types = new List<string>();
            foreach (object a in args) types.Add(a == null ? "null" : a.GetType().Name);
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with [PunRPC] that takes (" + string.Join(", ", types) + ").");
        }
    }

    private static object[] MatchRpcArgs(ParameterInfo[] ps, object[] args, PhotonMessageInfo info)
    {
        if (ps.Length == 1 && ps[0].ParameterType == typeof(object[]) && !(args.Length == 1 && args[0] is object[]))
            return new object[] { args };
        bool withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
        if (ps.Length != args.Length && !withInfo) return null;
        for (int i = 0; i < args.Length; i++)
        {
            Type pt = ps[i].ParameterType;
            object a = args[i];
            if (a == null) { if (pt.IsValueType) return null; continue; }
            Type at = a.GetType();
            if (!pt.IsAssignableFrom(at) && !(pt.IsEnum && Enum.GetUnderlyingType(pt) == at)) return null;
        }
        if (!withInfo) return args;
        var full = new object[args.Length + 1];
        Array.Copy(args, full, args.Length);
        full[args.Length] = info;
        return full;
    }

    // Called by PhotonNetwork's pump at sendRateOnSerialize while in a room, for views that are mine.
    internal void SerializeView()
    {
        if (synchronization == ViewSynchronization.Off) return;
        var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this);
        var targets = new List<Component>();
        if (ObservedComponents != null) foreach (Component c in ObservedComponents) if (c != null && !targets.Contains(c)) targets.Add(c);
        if (observed != null && !targets.Contains(observed)) targets.Add(observed);
        foreach (Component c in targets)
        {
            if (c == this || (c is Behaviour b && !b.enabled)) continue;
            MethodInfo m = PhotonNetwork.FindCallback(c.GetType(), "OnPhotonSerializeView", 2);
            if (m == null || m.GetParameters().Length != 2) continue;
            var stream = new PhotonStream(true, null);
            try { m.Invoke(c, new object[] { stream, info }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }

    public override string ToString()
    {
        return string.Format("View ({3}){0} on {1} {2}", viewID, gameObject != null ? gameObject.name : "GO==null", isSceneView ? "(scene)" : string.Empty, prefix);
    }
}

// Stand-in for Photon PUN's PhotonView, PhotonTargets, PunRPC, PhotonMessageInfo, PhotonStream,
// Photon.MonoBehaviour (photonView) and the GetPhotonView() extension on GameObject: plain and in one
// process. RPC calls the [PunRPC] methods of that name on the view's object's components at once when
// the targets include this client (All..., MasterClient on the master); Others reaches nobody here,
// since no other client runs in this process. OnPhotonSerializeView is called with a writing stream on
// the view's object while other players are in the room; what is written is kept in the stream.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, PhotonView view)
    {
        sender = player;
        photonView = view;
    }
}

public class PhotonStream
{
    readonly bool write;
    readonly List<object> data;
    int readIndex;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting { get { return write; } }

    public void SendNext(object obj)
    {
        if (!write)
        {
            Debug.LogError("Error: you cannot write/send to a stream that is in read mode!");
            return;
        }
        data.Add(obj);
    }

    public object ReceiveNext()
    {
        if (write)
        {
            Debug.LogError("Error: you cannot read this stream that you are writing!");
            return null;
        }
        return data[readIndex++];
    }

}

public class PhotonView : MonoBehaviour
{
    public int viewID;

    // PUN sends observed objects 10 times a second
    const float serializeInterval = 0.1f;
    float nextSerializeTime;

    public static PhotonView Find(int viewID)
    {
        foreach (GameObject go in Engine.AllObjects)
            foreach (Component c in go.components)
                if (c is PhotonView view && !go.destroyed && !view.destroyed && view.viewID == viewID)
                    return view;
        return null;
    }

    public static PhotonView Get(GameObject gameObj)
    {
        return gameObj.GetComponent<PhotonView>();
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.connected)
        {
            Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
            return;
        }
        if (PhotonNetwork.room == null)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return;
        }
        bool reachesThisClient;
        switch (target)
        {
            case PhotonTargets.Others:
            case PhotonTargets.OthersBuffered:
                reachesThisClient = false;
                break;
            case PhotonTargets.MasterClient:
                reachesThisClient = PhotonNetwork.isMasterClient;
                break;
            default:
                reachesThisClient = true;
                break;
        }
        if (reachesThisClient)
            ExecuteRpc(methodName, parameters ?? new object[0]);
    }

    void ExecuteRpc(string methodName, object[] parameters)
    {
        int found = 0;
        foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
        {
            if (behaviour == null)
                continue;
            for (Type t = behaviour.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = null;
                object[] args = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), false))
                        continue;
                    args = MatchArguments(m.GetParameters(), parameters);
                    if (args != null)
                    {
                        method = m;
                        break;
                    }
                }
                if (method == null)
                    continue;
                found++;
                try
                {
                    method.Invoke(behaviour, args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                break;
            }
        }
        if (found == 0)
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute that takes " + parameters.Length + " argument(s).");
    }

    // The call's arguments in the method's order: missing optional ones take their default value and a
    // last PhotonMessageInfo parameter gets this client as sender. Null when they do not fit.
    object[] MatchArguments(ParameterInfo[] formal, object[] given)
    {
        int count = formal.Length;
        bool withInfo = count > 0 && formal[count - 1].ParameterType == typeof(PhotonMessageInfo);
        if (withInfo)
            count--;
        if (given.Length > count)
            return null;
        object[] args = new object[formal.Length];
        for (int i = 0; i < count; i++)
        {
            if (i < given.Length)
            {
                if (given[i] == null ? formal[i].ParameterType.IsValueType : !formal[i].ParameterType.IsInstanceOfType(given[i]))
                    return null;
                args[i] = given[i];
            }
            else if (formal[i].HasDefaultValue)
                args[i] = formal[i].DefaultValue;
            else
                return null;
        }
        if (withInfo)
            args[count] = new PhotonMessageInfo(PhotonNetwork.player, this);
        return args;
    }

    void Update()
    {
        Room room = PhotonNetwork.room;
        if (room == null || PhotonNetwork.offlineMode || room.players.Count <= 1 || Time.time < nextSerializeTime)
            return;
        nextSerializeTime = Time.time + serializeInterval;
        // sent to the other players: none of them runs in this process, so nothing reads it here
        PhotonStream stream = new PhotonStream(true, null);
        PhotonMessageInfo info = new PhotonMessageInfo(PhotonNetwork.player, this);
        Engine.SendMessageTo(gameObject, "OnPhotonSerializeView", stream, info);
    }
}

public static class PhotonViewGameObjectExtensions
{
    public static PhotonView GetPhotonView(this GameObject go)
    {
        return go.GetComponent<PhotonView>();
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return PhotonView.Get(gameObject); }
        }
    }
}

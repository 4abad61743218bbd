// Stand-in for Photon PUN classic's PhotonView: the network identity of a GameObject (its viewID and
// owner) and the RPCs sent to it, which run the [PunRPC] methods of the object's components by name.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    public int viewID;

    /// <summary>The player who controls this object; null for a scene object, which the local player holds.</summary>
    internal PhotonPlayer Owner;

    /// <summary>True while the owner is in the room.</summary>
    public bool isOwnerActive =>
        PhotonNetwork.room != null && PhotonNetwork.room.Players.Contains(Owner ?? PhotonNetwork.LocalPlayer);

    public void TransferOwnership(PhotonPlayer newOwner)
    {
        Owner = newOwner;
        PhotonNetwork.Peer?.TransferOwnership(this);
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (PhotonNetwork.Peer == null) Debug.LogError("RPC " + methodName + " not sent: not connected");
        else PhotonNetwork.Peer.RPC(this, methodName, target, parameters);
    }

    /// <summary>
    /// Runs the RPC here: on each component of this object, the [PunRPC] method of that name (of any
    /// access, declared on the component's class or a base) whose parameters take the arguments.
    /// </summary>
    internal void ExecuteRpc(string methodName, object[] args)
    {
        var found = false;
        foreach (var component in GetComponents<MonoBehaviour>())
        {
            var method = FindRpc(component.GetType(), methodName, args);
            if (method == null) continue;
            found = true;
            try { method.Invoke(component, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
        if (!found) Debug.LogError("PhotonView " + viewID + " of " + name + " has no RPC method " + methodName);
    }

    private static MethodInfo FindRpc(Type type, string methodName, object[] args)
    {
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (; type != null; type = type.BaseType)
            foreach (var method in type.GetMethods(all))
                if (method.Name == methodName && method.IsDefined(typeof(PunRPC), false) && Takes(method.GetParameters(), args))
                    return method;
        return null;
    }

    private static bool Takes(ParameterInfo[] parameters, object[] args)
    {
        if (parameters.Length != args.Length) return false;
        for (var i = 0; i < args.Length; i++)
            if (args[i] != null && !parameters[i].ParameterType.IsInstanceOfType(args[i])) return false;
        return true;
    }
}

// A plain stand-in of Photon PUN for one client, not PUN: there is no server and no other client.
// A PhotonView is this client's own unless IsMine is set false, as on another player's copy, and
// an RPC to All runs here at once. Only what this project's scripts call, written from them.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>
    /// A MonoBehaviour that knows its object's PhotonView.
    /// </summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    public class PhotonView : Component
    {
        public bool IsMine { get; set; } = true;                                    // False on another player's copy

        /// <summary>
        /// Calls the [PunRPC] method of that name on the behaviours of this object.
        /// </summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            bool found = false;
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>())
            {
                MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null && method.IsDefined(typeof(PunRPC)))
                {
                    method.Invoke(behaviour, parameters);
                    found = true;
                }
            }
            if (!found)
                throw new MissingMethodException("No [PunRPC] method " + methodName + " on " + gameObject.name);
        }
    }

    public class PunRPC : Attribute
    {
    }

    public enum RpcTarget
    {
        All
    }
}

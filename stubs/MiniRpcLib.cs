// Stand-in for MiniRpcLib: client and server are one process, so an action's message crosses as bytes to its server handler at once.
using System;
using System.Linq;
using System.Runtime.Serialization;
using RoR2;
using UnityEngine.Networking;

namespace MiniRpcLib
{
    public enum Target
    {
        Server
    }

    public static class MiniRpc
    {
        public static MiniRpcInstance CreateInstance(string modGuid) => new MiniRpcInstance();
    }

    public class MiniRpcInstance
    {
        public IRpcAction<T> RegisterAction<T>(Target target, Action<NetworkUser, T> handler) => new RpcAction<T>(handler);
    }

    public interface IRpcAction<T>
    {
        void Invoke(T argument, NetworkUser target = null);
    }

    internal class RpcAction<T> : IRpcAction<T>
    {
        private readonly Action<NetworkUser, T> handler;

        public RpcAction(Action<NetworkUser, T> handler) => this.handler = handler;

        // The local user sends: the one that the camera views.
        public void Invoke(T argument, NetworkUser target = null)
        {
            if (argument is MessageBase message)
            {
                var writer = new NetworkWriter();
                message.Serialize(writer);
                var received = (MessageBase)FormatterServices.GetUninitializedObject(message.GetType());
                received.Deserialize(new NetworkReader(writer.ToArray()));
                argument = (T)(object)received;
            }
            handler(CameraRigController.readOnlyInstancesList.First().viewer, argument);
        }
    }
}

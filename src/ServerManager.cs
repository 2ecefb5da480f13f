using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Answers locally the batched codes that a ServerRequestHandler registered (AddHandler); the
/// batch still goes to the server, whose reply is then checked only for sc. The login and config
/// codes (20002, 20003, 20006) are never registered.
/// </summary>
public class ServerManager : MonoBehaviour
{
    public static ServerManager Instance { get; private set; }

    public Dictionary<short, ServerRequestHandler> handlerDict = new Dictionary<short, ServerRequestHandler>();

    void Awake()
    {
        if (Instance)
            Debug.LogError("Constructor twice!!!");
        Instance = this;
    }

    /// <summary>
    /// Starts with no handlers; ConfigFileManager then creates the *Server handlers, which register
    /// their codes.
    /// </summary>
    public void InitServer()
    {
        handlerDict.Clear();
    }

    /// <summary>
    /// The registered handler builds the reply and passes it to the command's status handlers; an
    /// unregistered code is left to the server.
    /// </summary>
    public void Send(SocketNetCommand cmd)
    {
        ServerRequestHandler handler;
        if (handlerDict.TryGetValue(cmd.GetCommandCode(), out handler))
        {
            handler.Handler(cmd);
        }
    }
}

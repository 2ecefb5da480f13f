/*
 * Holds the event name used for network responses.
 */
using UnityEngine;

public class NetEvent
{
    public const string RESPONSE_EVENT = "RESPONSE_EVENT";
}

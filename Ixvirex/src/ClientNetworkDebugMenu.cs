/*
 * An empty Unity component that declares no fields, methods or behaviour.
 */
using UnityEngine;
using Ixvirex;
using Ixvirex.Networking;

public class ClientNetworkDebugMenu : MonoBehaviour
{
}

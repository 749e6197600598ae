/*
 * Scene singleton exposing the garage GameObject to other code.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Ixvirex.Tank.UI.V3
{
    public class The3DLobbyManager : MonoSingleton<The3DLobbyManager>
    {
        public GameObject GarageObject;
    }
}

/*
 * An empty MonoBehaviour, used only as a component type with no data or behaviour.
 */
using UnityEngine;

public class RespawnPosition : MonoBehaviour {

}

using UnityEngine;

public class SceneItemManager : MonoBehaviour {}

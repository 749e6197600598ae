using UnityEngine;

public class BuffIconMgr : MonoBehaviour {}

using UnityEngine;

public class TeamMgr : MonoBehaviour {}

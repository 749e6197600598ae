using UnityEngine;

public class LevelUpUIMgr : MonoBehaviour {}

using UnityEngine;

public class ScoreMgr : MonoSingleton<ScoreMgr> {}

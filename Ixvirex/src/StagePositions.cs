/*
 * Holds a stage's placed transforms (bases, camps, a first-view point, per-team respawn groups,
 * melee respawns, scene items and AI path points) and hands them out by index or at random.
 * Per-team respawns go through the nested RepawnPositions class, which deals its spots from a
 * shuffled order, while melee, camp and scene item lookups pick with UnityEngine.Random when no
 * index is given. The lookups that range-check a team or an array return null rather than
 * throwing.
 */
using UnityEngine;
using System.Collections.Generic;

public class StagePositions : MonoBehaviour {

  [System.Serializable]
  public class RepawnPositions {
    [SerializeField]
    private Transform[] mPositions;
    private List<RespawnPosition> mRespawnPositions;
    private List<int> mShuffleList;

    public RespawnPosition[] GetAll() {
      // Returns a new array, or an empty one when the list has not been created.
      return mRespawnPositions == null ? new RespawnPosition[0] : mRespawnPositions.ToArray();
    }

    /// <summary>
    /// The spot at index (a too-large index gives the last); a negative index deals the spots in a
    /// shuffled order, so players spawning one after another get different spots. Null with none.
    /// </summary>
    public Transform Get(int index) {
      if (mPositions == null || mPositions.Length == 0) {
        return null;
      }
      if (index >= 0) {
        return mPositions[Mathf.Min(index, mPositions.Length - 1)];
      }
      if (mShuffleList == null || mShuffleList.Count == 0) {
        mShuffleList = new List<int>();
        for (int i = 0; i < mPositions.Length; i++) {
          // Inserting each index at a random slot from 0 to the current count builds a random
          // order; spots are taken from the front until none remain and then a new order is built,
          // so with 3 spots each group of 3 calls uses every spot once.
          mShuffleList.Insert(UnityEngine.Random.Range(0, mShuffleList.Count + 1), i);
        }
      }
      index = mShuffleList[0];
      mShuffleList.RemoveAt(0);
      return mPositions[index];
    }

    public Transform Get(string requester , int index = -1) {
      // requester does not affect the result; the default -1 takes the shuffled deal.
      return Get(index);
    }

    public int Count {
      get { return mPositions == null ? 0 : mPositions.Length; }
    }
  }

  [SerializeField]
  private Transform[] mBases;
  [SerializeField]
  private Transform[] mCamps;
  [SerializeField]
  private Transform mFirstView;
  [SerializeField]
  private RepawnPositions[] mRespawn;
  [SerializeField]
  private Transform[] mMeleeRespawn;
  [SerializeField]
  private Transform[] mSceneItems;
  [SerializeField]
  private Transform[] mAIPath;

  public int SceneItemCount {
    get { return mSceneItems.Length; }
  }

  public int CampCount { 
    get { return mCamps.Length; } 
  }

  List<RespawnPosition> mRespawnPositions;

  List<RespawnPosition> mMeleeRespawnPositions;

  public int BaseCount { 
    get { return mBases.Length; } 
  }

  public int AIPathCount { 
    get { 
      int count = 0;
      if (mAIPath != null) {
        count = mAIPath.Length;
      }
      return count; 
    } 
  }

  public bool AIPathCheck {
    get { return mAIPath != null && mAIPath.Length > 0; }
  }

  public int RespawnCount(int team) {
    // Team numbers index mRespawn directly, so team 0 is the first group; an out-of-range team
    // counts as 0.
    if (mRespawn != null && mRespawn.Length > 0 && team >= 0 && team < mRespawn.Length) {
      return mRespawn[team].Count;
    }
    return 0;
  }

  public Transform GetRespawn2(string requester, int team , GameMode mode) {
    if (mode == GameMode.Melee) {
      // Melee ignores the team groups and takes a random melee spot through index -1.
      return GetRespawn(team, -1, mode);
    }
    if (mRespawn != null && mRespawn.Length > 0 && team >= 0 && team < mRespawn.Length) {
      return mRespawn[team].Get(requester);
    }
    return null;
  }

  public Transform GetRespawn(int team, int index , GameMode mode) {
    if (mode == GameMode.Melee) {
      if (mMeleeRespawn != null && mMeleeRespawn.Length > 0) {
        // Only a negative index is replaced by a random one; any other value indexes mMeleeRespawn
        // as given.
        if (index < 0) {
          index = UnityEngine.Random.Range(0, mMeleeRespawn.Length);
        }
        return mMeleeRespawn[index];
      }
    } else {
      if (mRespawn != null && mRespawn.Length > 0 && team >= 0 && team < mRespawn.Length) {
        return mRespawn[team].Get(index);
      }
    }
    return null;
  }

  public Transform GetBase(int team) {
    if (mBases != null && mBases.Length > 0 && team >= 0 && team < mBases.Length) {
      return mBases[team];
    }
    return null;
  }

  public Transform GetCamp(int index = -1) {
    if (mCamps != null && mCamps.Length > 0) {
      // A too-large index is clamped to the last camp and a negative one picks at random: with 4
      // camps, 9 gives camp 3 and -1 gives any of 0 to 3.
      index = Mathf.Min(index, mCamps.Length-1);
      return index < 0 ? mCamps[UnityEngine.Random.Range(0, mCamps.Length)] : mCamps[index];
    }

    return null;
  }

  public Transform GetFirstView() {
    return mFirstView;
  }

  public Transform GetSceneItem(int index = -1) {
    if (mSceneItems != null && mSceneItems.Length > 0) {
      // Same clamping as GetCamp: too large gives the last item, negative gives a random one.
      index = Mathf.Min(index, mSceneItems.Length - 1);
      return index < 0 ? mSceneItems[UnityEngine.Random.Range(0, mSceneItems.Length)] : mSceneItems[index];
    }

    return null;
  }

  /// <summary>
  /// 取得出生點的座標(主要是AI陣營發跟隨線路的點)
  /// </summary>
  public Transform GetAIPath() {
    // The int overload of Random.Range never returns its upper bound, so the index stays in range;
    // with an empty array it yields 0 and the check below returns null.
    return GetAIPath(Random.Range(0, mAIPath.Length));
  }

  public Transform GetAIPath(int pathNum) {
    if (pathNum >= 0 && mAIPath.Length > pathNum) {
      return mAIPath[pathNum];
    }
    return null;
  }

  /// <summary>
  /// AI路線不是線，是點，10週後基本上歸類來讓AI很容易在該出生點被卡死。
  /// 用此方法取出最接近的線路，可以讓單位在第一次更路的時候能最快更接近目標，也可以防止單
  /// 位因卡死但又站在路線上出不去的情況
  /// </summary>
  /// <param name="pos">AI目前的座標</param>
  public Vector3 GetNearAIPathPosition(Vector3 pos) {
    float minDistance = float.PositiveInfinity;
    Vector3 nearPoint = Vector3.zero;

    for (int i = 0; i < mAIPath.Length; i++) {
      float distance = Vector3.Distance(pos, mAIPath[i].position);
      // Only points closer than 3 units compete, and the nearest of them wins: points at 2 and 5
      // units give the 2-unit point, while points at 4 and 6 leave Vector3.zero as the result.
      if (minDistance > distance && distance < 3) {
        nearPoint = mAIPath[i].position;
        minDistance = distance;
      }
    }

    return nearPoint;
  }
}

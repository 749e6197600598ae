/*
 * Exposes the StagePositions component assigned in the inspector through a read-only property.
 */
using UnityEngine;

public class Stage : MonoBehaviour {

  [SerializeField]
  private StagePositions mStagePositions;

  public StagePositions Positions {
    get { return mStagePositions; }
  }
}

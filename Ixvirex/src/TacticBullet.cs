/*
 * Moves a pooled bullet in a straight line toward a destination at a fixed speed every frame, then
 * one second after it arrives hides it and hands it back to TacticBulletFactory; SetDest places
 * and reactivates it for reuse.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Tactics/Perform/TacticBullet")]
public class TacticBullet : MonoBehaviour {
	public const float FLY_SPEED = 100;
	ResourceRequest mBulletRequest;
    Transform mTs;
    GameObject mBulletModel = null;
	Vector3 mDestPoint = Vector3.zero;
	public bool ModelIsNull {
		get { return mBulletModel == null; }
	}
	void Awake() {
		mTs = transform;
	}

	void Update () {
		BulletFly();
	}

	/// <summary>
	/// 子彈飛行
	/// </summary>
	void BulletFly() {
		// At 100 units per second and a frame of about 0.0167 s (60 fps), the bullet advances
		// about 1.67 units per frame.
		float moveDistance = FLY_SPEED * Time.deltaTime;
		mTs.position = Vector3.MoveTowards(mTs.position, mDestPoint, moveDistance);
		// MoveTowards does not overshoot, so the position lands exactly on mDestPoint and this
		// exact comparison can succeed.
		if(mTs.position.Equals(mDestPoint)) {
			Release();
		}
	}

	/// <summary>
	/// 延遲一秒後釋放子彈
	/// </summary>
	void Release() {
		StartCoroutine(WaitRelease());
	}

	IEnumerator WaitRelease() {
		yield return new WaitForSeconds(1f);
		SetActive (false);
		MonoSingleton<TacticBulletFactory>.Instance.Retrieve(this);
	}

    /// <summary>
    /// 創建子物件
    /// </summary>
    public void CreateModel(GameObject prefab) {
        mBulletModel = GameObject.Instantiate(prefab) as GameObject;
        GameObjectTools.AddChild(gameObject, mBulletModel, false, false);
        mBulletModel.AddComponent<TrailEmitCtrl>();
    }

	/// <summary>
	/// 設置子彈目的地
	/// </summary>
	public void SetDest(Vector3 pos, Vector3 dest) {
		// Position is set before activation so the first Update moves from pos rather than from
		// where the bullet last stopped.
		mTs.position = pos;
		mDestPoint = dest;
		SetActive (true);
	}

	void SetActive(bool enable) {
		gameObject.SetActive (enable);
	}
}

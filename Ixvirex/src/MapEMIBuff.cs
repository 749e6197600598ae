using UnityEngine;

/// <summary>
/// 操蛋特效工具
/// </summary>
public class MapEMIBuff : Buff
{
	//MAPEMI貼圖
	UITexture mEMIPicture;
	
	//貼圖座標
	Rect mRect;
	
	/// <summary>
	/// Only the main game's own tank gets the overlay; for any other tank the buff is neither
	/// started nor shown.
	/// </summary>
	public override void ActiveBuff()
	{
		//只對主game的tank作用
		if(TankBehaviour != MainGame.RefTank) return;
		base.ActiveBuff();
		
		// The overlay is built once and reused, so applying the buff again only re-enables it.
		if(mEMIPicture == null){
			//宣告貼圖
			mEMIPicture = new GameObject("EMIPicture").AddComponent<UITexture>();
			
			//產生材質,貼圖UV走動,先暫時用test圖檔
			mEMIPicture.mainTexture = Resources.Load("Effect/TestEMI") as Texture;
			
			//貼圖layer=UI
			mEMIPicture.gameObject.layer = LayerMask.NameToLayer("UI");
			
			//貼圖位置與minimap背景圖片對齊
			mEMIPicture.transform.parent = MiniMap.Instance.transform;
			// Aligned in world space first, then pushed 15 units back along local z so it sits in
			// front of the minimap background.
			mEMIPicture.transform.position = MiniMap.Instance.BackgroundGO.transform.position;
			
			//設定貼圖層級
			mEMIPicture.shader = Shader.Find("Unlit/Transparent");
			
			//貼圖位置與minimap背景圖片對齊
			mEMIPicture.transform.localPosition -= Vector3.forward*15;
		}
		
		//此BUFF開啟,貼圖也開啟
		mEMIPicture.enabled = true;
		
		//BUFF開啟時關閉小地圖上的TANK偵測(本來想用遮罩,但是小地圖關閉遮罩計算,MINIMAP旋轉會很奇怪)
		MiniMap.Instance.CloseAllIcon();
		
		// MiniMap reads this flag while the buff is active; it is cleared again in OnDisable.
		MiniMap.Instance.EMIBuff = true;
	}
	
	//貼圖隨機偏移
	protected override void Update ()
	{
		//只對主game的tank作用
		if(TankBehaviour != MainGame.RefTank) return;
		
		// Depends on ActiveBuff having created mEMIPicture, which only happens for the main tank.
		base.Update ();
		
		//貼圖大小與小地圖背景一致(已對齊,不用再宣告)
		mEMIPicture.transform.localScale = MiniMap.Instance.BackgroundGO.transform.localScale;
		
		//貼圖位置每個UPDATE都在一起,所以偏移UV座標到指定地圖貼圖
		mRect = new Rect(Random.Range(0f,1f),0,2,2);
		
		//偏移UV
		mEMIPicture.uvRect = mRect;
	}
	
	//此BUFF關閉
	public override void OnDisable()
	{
		// The flag and overlay are reset only when the component is disabled, so an overlay that
		// was never built is skipped; as ActiveBuff set it, only the main game's tank clears the flag.
		base.OnDisable();
		
		if(TankBehaviour == MainGame.RefTank)
			MiniMap.Instance.EMIBuff = false;
		
		//MAP EMI BBUF關閉時，小地圖貼圖一併關閉,以免影響顯示
		if(mEMIPicture != null)
		{
			mEMIPicture.enabled = false;
		}
	}
}

using UnityEngine;
using System.Collections;

public class WWWLoader : EffectLoader
{
	#region Variable
	private const string BASE_URL = "http://assets.example/public/store/";

	private WWW mWWW;
	private AssetBundle mAssetBundle;

	private AssetLoader.AssetFolder mFolder = AssetLoader.AssetFolder.NewEffect;
	#endregion

	#region Property
	private string Type
	{
		get
		{
			return mFolder.ToString();
		}
	}

	private string Name
	{
		get
		{
			return Type;
		}
	}

	private string mAssetURL
	{
		get
		{
			// Type and Name are both mFolder's name, so NewEffect gives BASE_URL followed by
			// "WIN/NewEffect/NewEffect.unity3d".
			return string.Format( "{0}WIN/{1}/{2}.unity3d", BASE_URL, Type, Name );
		}
	}
	#endregion

	#region Public
	public override bool IsExist (string id)
	{
		if( null == mAssetBundle )
		{
			return false;
		}

		// Returns false until some request has finished loading the bundle.
		return mAssetBundle.Contains( id );
	}

	public override ProcessRef GetProcessRef (string id)
	{
		ProcessRef processRef = new ProcessRef (id);
		processRef.IsDone = false;

		// A coroutine needs a MonoBehaviour host, so it runs on EffectMaker, created here if
		// absent.
		EffectMaker.Instance.StartCoroutine (CoProcess(processRef) );

		return processRef;
	}
	#endregion

	#region Private
	IEnumerator CoProcess( ProcessRef processRef )
	{
		if( null == mWWW )
		{
			mWWW = new WWW(mAssetURL);
		}

		WWW www = mWWW;
		// Each pending request polls the same shared download once per frame.
		while(false == www.isDone )
		{
			yield return null;
		}

		// Only the first request to finish takes the bundle; later ones reuse the cached one.
		if( null == mAssetBundle && string.IsNullOrEmpty( www.error ) )
		{
			mAssetBundle = www.assetBundle;
		}

		if( null == mAssetBundle )
		{
			// Drop the failed download so a later request starts a new one.
			if( mWWW == www )
			{
				mWWW = null;
			}
			processRef.IsDone = true;
			yield break;
		}

		AssetBundleRequest asyncRequest = mAssetBundle.LoadAsync( processRef.AssetId, typeof(GameObject) );
		yield return asyncRequest;

		// Target stays null when the bundle has no GameObject under that id.
		processRef.Target = asyncRequest.asset;
		processRef.IsDone = true;
	}
	#endregion
}

using System;
using UnityEngine;

// Token: 0x020002C5 RID: 709
public static class AssetBundleExtension
{
	// Token: 0x060014C5 RID: 5317 RVA: 0x0009ED90 File Offset: 0x0009CF90
	public static T GetMainAsset<T>(this AssetBundle assetBundle) where T : UnityEngine.Object
	{
		// The "main asset" is taken to be the first element of LoadAllAssets. An empty bundle
		// yields null.
		T[] array = assetBundle.LoadAllAssets<T>();
		if (array != null && 0 < array.Length)
		{
			return array[0];
		}
		return (T)((object)null);
	}

	// Token: 0x060014C6 RID: 5318 RVA: 0x0009EDBC File Offset: 0x0009CFBC
	public static UnityEngine.Object GetMainAsset(this AssetBundle assetBundle)
	{
		// Same as the generic form, but for any asset type.
		UnityEngine.Object[] array = assetBundle.LoadAllAssets();
		if (array != null && 0 < array.Length)
		{
			return array[0];
		}
		return null;
	}
}

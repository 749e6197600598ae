using System;
using System.Collections;
using UnityEngine;

namespace Ixvirex
{
	/// <summary>
	/// Helpers shared by the NGUI and DFGUI screens: item icons (bundle "Icon_{id}" of the Icon
	/// folder, its texture of the same name), rating stars, tank type icons, level badges, server
	/// error texts, effects and minimaps from their bundles, and NGUI panel order (by z, nearest
	/// the camera in front).
	/// </summary>
	public static class CommonTools
	{
		private const string ICON_PREFIX = "Icon_";

		/// <summary>The server's error code is an i18n key; when no text has it, the text of defaultKey.</summary>
		public static string GetErrorLang(string errorCode, string defaultKey)
		{
			string text = Localization2.GetLang(errorCode);
			if (string.IsNullOrEmpty(errorCode) || text == errorCode)
				return Localization2.GetLang(defaultKey);
			return text;
		}

		/// <summary>The text of a store error code, or the general error text "error001".</summary>
		public static string ServerErrorCode(string errorCode)
		{
			return GetErrorLang(errorCode, "error001");
		}

		/// <summary>Level badges are "lv_" and the two-digit level: level 7 gives "lv_07".</summary>
		public static string GetBadgeIcon(int level, string prefix)
		{
			return prefix + "lv_" + level.ToString("00");
		}

		/// <summary>The badge's name, keyed by its icon name.</summary>
		public static string GetBadgeLang(int level)
		{
			return Localization2.GetLang(GetBadgeIcon(level, string.Empty));
		}

		/// <summary>Light, Medium and Heavy are icon_type_01 to 03; any other type is icon_type_04.</summary>
		public static string GetTankIconName(TankType tankType)
		{
			switch (tankType)
			{
				case TankType.Light:
					return "icon_type_01";
				case TankType.Medium:
					return "icon_type_02";
				case TankType.Heavy:
					return "icon_type_03";
				default:
					return "icon_type_04";
			}
		}

		/// <summary>The rank of the driver of that id, 0 when the driver table lacks it.</summary>
		public static int GetDriverStar(string driverId)
		{
			DriverElement element;
			if (GameDataDownloader.DriverData != null && driverId != null && GameDataDownloader.DriverData.TryGetValue(driverId, out element))
				return element.Rank;
			return 0;
		}

		#region Rating stars
		/// <summary>
		/// Shows the first <paramref name="star"/> star sprites under the group and hides the rest;
		/// a space above 0 lays the shown stars out that far apart, left to right.
		/// </summary>
		public static void SetRatingStar(Transform group, int star, float space = 0f)
		{
			if (group == null)
				return;
			for (int i = 0; i < group.childCount; i++)
			{
				Transform child = group.GetChild(i);
				child.gameObject.SetActive(i < star);
				if (space > 0f)
					child.localPosition = new Vector3(i * space, child.localPosition.y, child.localPosition.z);
			}
		}

		public static void SetRatingStar(dfSprite[] stars, int star)
		{
			for (int i = 0; i < stars.Length; i++)
				stars[i].IsVisible = i < star;
		}

		public static void SetRatingStar(dfControl panel, int star)
		{
			if (panel != null)
				SetRatingStar(panel.GetComponentsInChildren<dfSprite>(true), star);
		}
		#endregion

		/// <summary>One icon of the grid per equipment part (Gun, Turret, Body, SubWeapon): only the item's part shows.</summary>
		public static void SetIconInfo(TankEquipmentType type, UISprite[] icons)
		{
			for (int i = 0; i < icons.Length; i++)
				icons[i].enabled = i == (int)type - 1;
		}

		#region Icons
		/// <summary>Loads the icon into the NGUI texture; a size other than zero is the widget's scale.</summary>
		public static void AddIconTexture(UITexture texture, string id, Vector3 size = default(Vector3))
		{
			if (texture == null)
				return;
			LoadIcon(id, delegate(Texture icon)
			{
				if (texture == null)
					return;
				texture.mainTexture = icon;
				if (size != Vector3.zero)
					texture.transform.localScale = size;
				else
					texture.MakePixelPerfect();
			});
		}

		/// <summary>Loads the icon into the DFGUI texture sprite, sized to size.</summary>
		public static void AddIconTexture(dfTextureSprite texture, string id, Vector2 size)
		{
			if (texture != null)
				AssetLoader.Instance.StartCoroutine(emAddIconTexture(texture, id, size, 1f));
		}

		/// <summary>As AddIconTexture; a zero size is the texture's own size times scale.</summary>
		public static IEnumerator emAddIconTexture(dfTextureSprite texture, string id, Vector2 size, float scale)
		{
			Texture icon = null;
			yield return AssetLoader.Instance.StartCoroutine(emLoadIcon(id, delegate(Texture value) { icon = value; }));
			if (texture == null || icon == null)
				yield break;
			texture.Texture = icon;
			texture.Size = size != Vector2.zero ? size : new Vector2(icon.width, icon.height) * scale;
		}

		private static void LoadIcon(string id, Action<Texture> onLoaded)
		{
			AssetLoader.Instance.StartCoroutine(emLoadIcon(id, onLoaded));
		}

		private static IEnumerator emLoadIcon(string id, Action<Texture> onLoaded)
		{
			if (string.IsNullOrEmpty(id))
				yield break;
			string name = ICON_PREFIX + id;
			AssetLoader.csBundleUnit unit = AssetLoader.Instance.LoadIcon(name);
			yield return AssetLoader.Instance.StartCoroutine(unit.WaitForLoading());
			Texture icon = unit.Target != null ? unit.Target.Load(name, typeof(Texture2D)) as Texture : null;
			if (icon != null)
				onLoaded(icon);
		}
		#endregion

		#region Effects and minimaps
		/// <summary>The effect prefab of that name from the NewEffect bundle; with instantiate, a new copy of it.</summary>
		public static IEnumerator emLoadEffect(string name, bool instantiate, Action<GameObject> onLoaded)
		{
			string bundleName = AssetLoader.AssetFolder.NewEffect.ToString();
			AssetLoader.csBundleUnit unit = AssetLoader.Instance.Load(AssetLoader.AssetFolder.NewEffect, bundleName);
			yield return AssetLoader.Instance.StartCoroutine(unit.WaitForLoading());
			GameObject prefab = unit.Target != null ? unit.Target.Load(name, typeof(GameObject)) as GameObject : null;
			if (prefab == null)
				yield break;
			onLoaded(instantiate ? UnityEngine.Object.Instantiate(prefab) as GameObject : prefab);
		}

		/// <summary>A special weapon's effect prefab: "{weaponId}_{name}" in the NewEffect bundle.</summary>
		public static void GetSPEffect(string weaponId, string name, Action<GameObject> onLoaded)
		{
			AssetLoader.Instance.StartCoroutine(emLoadEffect(string.Format("{0}_{1}", weaponId, name), false, onLoaded));
		}

		/// <summary>Hands on the minimap bundle of the scene, or null when it cannot be loaded.</summary>
		public static void LoadMiniMap(string sceneName, Action<AssetBundle> onFinish)
		{
			AssetLoader.Instance.StartCoroutine(emLoadMiniMap(sceneName, onFinish));
		}

		private static IEnumerator emLoadMiniMap(string sceneName, Action<AssetBundle> onFinish)
		{
			AssetLoader.csBundleUnit unit = AssetLoader.Instance.Load(AssetLoader.AssetFolder.MiniMap, sceneName);
			yield return AssetLoader.Instance.StartCoroutine(unit.WaitForLoading());
			onFinish(unit.Target);
		}
		#endregion

		#region NGUI objects
		public static void ClearChild(Transform parent)
		{
			if (parent == null)
				return;
			for (int i = parent.childCount - 1; i >= 0; i--)
			{
				GameObject child = parent.GetChild(i).gameObject;
				child.transform.parent = null;
				UnityEngine.Object.Destroy(child);
			}
		}

		public static void SetChildsSpriteAlpha(Transform parent, float alpha)
		{
			foreach (UISprite sprite in parent.GetComponentsInChildren<UISprite>(true))
				sprite.alpha = alpha;
		}

		/// <summary>NGUI draws panels by z: a smaller depth is nearer the camera, in front.</summary>
		public static void SetGameObjectPaneldepth(GameObject go, int depth)
		{
			Vector3 position = go.transform.localPosition;
			go.transform.localPosition = new Vector3(position.x, position.y, depth);
		}

		/// <summary>Puts the objects one behind the other: with frontFirst the first is in front, else the last.</summary>
		public static void SortPanel(bool frontFirst, GameObject[] objects)
		{
			for (int i = 0; i < objects.Length; i++)
				SetGameObjectPaneldepth(objects[i], frontFirst ? i : objects.Length - 1 - i);
		}
		#endregion
	}
}

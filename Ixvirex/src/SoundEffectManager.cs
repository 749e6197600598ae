using UnityEngine;

/// <summary>
/// Sound effects by Resources path (e.g. "Sound/Effect/2pop"), played on a temporary AudioSource
/// that is destroyed when the clip ends; button clicks and music fades go through SoundMgr. The
/// component in the scene marks that effects are wanted: some screens play theirs only while it exists.
/// </summary>
public class SoundEffectManager : MonoSingleton<SoundEffectManager>
{
	public static void ClickSound()
	{
		SoundMgr.ClickSound();
	}

	public static void MusicFadeIn(float speed)
	{
		SoundMgr.MusicFadeIn(speed);
	}

	public static void MusicFadeOut(float speed)
	{
		SoundMgr.MusicFadeOut(speed);
	}

	/// <summary>
	/// Plays the clip at the position, in 3D when <paramref name="spatial"/> is true. Returns the
	/// playing source, or null when sound is off or no clip has that path.
	/// </summary>
	public static AudioSource Play(string path, Vector3 position, bool spatial = true)
	{
		if (!SoundMgr.SoundEnable)
			return null;
		AudioClip clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
		if (clip == null)
			return null;
		GameObject go = new GameObject("Sfx " + clip.name);
		go.transform.position = position;
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.spatialBlend = spatial ? 1f : 0f;
		source.Play();
		Object.Destroy(go, clip.length);
		return source;
	}
}

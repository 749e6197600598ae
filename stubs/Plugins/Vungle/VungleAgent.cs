// Replacement for Vungle: VungleAgent, the video-ad service; no ad service here, so no video is ever available.
public static class VungleAgent
{
	public static bool IsVideoAvailable(bool isAdvanced)
	{
		return false;
	}
}

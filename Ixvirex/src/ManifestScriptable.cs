/// <summary>
/// Sealed ScriptableBase asset holding ManifestElement entries, with no members of its own.
/// </summary>
public sealed class ManifestScriptable : ScriptableBase<ManifestElement>
{

}

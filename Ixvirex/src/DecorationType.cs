/// <summary>
/// The lobby's decoration kinds: the global twin of Ixvirex.Tank.UI.V3.DecorationType.
/// ClientTankInfo and Decoration cast between the two by value, so the values match;
/// Image is the decal kind under the name Lobby2 uses.
/// </summary>
public enum DecorationType { Paint = 5, Decals = 6, Skin = 7, Image = Decals, }

/*
 * Resolves the project's named layers to indices once, on first use of the class, and builds
 * single-bit and combined masks from them for raycast and collision filtering; the two helpers
 * test or strip bits on any mask.
 */
using UnityEngine;

public static class Layers
{
    private const string DEFAULT = "Default";
    private const string TRANSPARENT_FX = "TransparentFX";
    private const string IGNORE_RAYCAST = "Ignore Raycast";
    private const string WATER = "Water";
    private const string DFGUI = "UI";
    private const string TANK = "Tank";
    private const string TERRAIN = "Terrain";
    private const string BULLET = "Bullet";
    private const string SCENE_ITEM = "SceneItem";
    
    /// <summary>
    /// NameToLayer returns -1 for a name missing from the project's layer settings, so each index
    /// depends on that configuration.
    /// </summary>
    public static readonly int Default = LayerMask.NameToLayer(DEFAULT);
    public static readonly int TransparentFX = LayerMask.NameToLayer(TRANSPARENT_FX);
    public static readonly int IgnoreRaycast = LayerMask.NameToLayer(IGNORE_RAYCAST);
    public static readonly int Water = LayerMask.NameToLayer(WATER);
    public static readonly int DfGUI = LayerMask.NameToLayer(DFGUI);
	public static readonly int Tank = LayerMask.NameToLayer(TANK);   
    public static readonly int Terrain = LayerMask.NameToLayer(TERRAIN);
    public static readonly int Bullet = LayerMask.NameToLayer(BULLET);
    public static readonly int SceneItem = LayerMask.NameToLayer(SCENE_ITEM);
	
	/// <summary>
	/// Static fields initialise in textual order, so masks must stay below the indices they shift;
	/// above them, every index would still be 0 and each mask would be the Default bit.
	/// </summary>
	public static readonly LayerMask DefaultMask = 1 << Default;
    public static readonly LayerMask TransparentFXMask = 1 << TransparentFX;
    public static readonly LayerMask IgnoreRaycastMask = 1 << IgnoreRaycast;
    public static readonly LayerMask WaterMask = 1 << Water;
    public static readonly LayerMask DfGUIMask = 1 << DfGUI;
	public static readonly LayerMask TankMask = 1 << Tank;
    public static readonly LayerMask TerrainMask = 1 << Terrain;
    public static readonly LayerMask BulletMask = 1 << Bullet;	
    public static readonly LayerMask SceneItemMask = 1 << SceneItem;
    public static readonly LayerMask BulletHitMask = DefaultMask | TerrainMask | TankMask ;
    public static readonly LayerMask ObstacleMask = DefaultMask | TerrainMask ;
    public static readonly LayerMask DamageMask = TankMask;
    public static readonly LayerMask CamHitMask = DefaultMask | TerrainMask ;

    /// <summary>
    /// True only when every bit of _target is set in _total: with _total = Default|Terrain, Terrain
    /// passes but Terrain|Tank fails, and an empty _target always passes.
    /// </summary>
    public static bool IsContain(LayerMask _total, LayerMask _target)
    {
        return (_total & _target) == _target;
    }

    /// <summary>
    /// BulletHitMask minus TankMask leaves Default|Terrain; bits absent from total stay unaffected.
    /// </summary>
    public static LayerMask ExcludeLayer(LayerMask total, LayerMask exclude)
    {
        return total & ~exclude;
    }
}

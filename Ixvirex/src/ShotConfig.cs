/// <summary>
/// 射击配置
/// </summary>
public class ShotConfig
{
    /// <summary>
    /// 是否一发多弹
    /// </summary>
    public bool OneToMuch = false;
    /// <summary>
    /// X轴偏移
    /// </summary>
    public float OffsetX = 0f;
    /// <summary>
    /// Y轴旋转
    /// </summary>
    public float DegreeY = 0f;
    /// <summary>
    /// 随机种子
    /// </summary>
    public int Seed = 0;
    /// <summary>
    /// 炮弹数据
    /// </summary>
    public BulletData BulletDataRef;
    /// <summary>
    /// 炮弹Id
    /// </summary>
    public string[] Guids = new string[0];
    /// <summary>
    /// 填表默认1
    /// </summary>
    public int BulletNum = 1;
}

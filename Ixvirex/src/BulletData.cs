/*
 * Holds every setting one bullet is spawned with: behaviour and damage type, motion and timing
 * values, damage, asset ids for its model, effects and sounds, emitter data such as owner, team,
 * ranges and pose, and buff chances. BulletFactory reads BulletType, ShootPos, Rotation, ModelId
 * and Guid from it when placing a bullet. Bullet classes read it in SetParam; LineLaser and
 * TimeLandmine derive their radii from SenseRange.
 */
using System;
using UnityEngine;
using Ixvirex;

[Serializable]
public class BulletData
{
    /*****Bullet Setting******/
    //---
    public DamageBehaviour.DamageType DamageType;                      //Damage类型
    public emBulletType BulletType;     		 //子弹行为
    //---
    public float MoveSpeed;										 //运动速度(运动分类不同含义不同)
    public float KeepTime;                                             //子弹存在时间（默认0为一直存在）
    public float LifeTime;                                         //子弹存活时间
    public float Special = 0;                                   			//不同类型子弹会有不同的特性,如近战类型临时存储攻击者,火焰的燃烧时间,激光的伤害间隔等
    public float Special2 = 0;                                         //     《未定义》
    public int Seed = 0; //子弹随机种子

    public float Energy;

    public float Damage;
    public float DamageDecrease;
    //---
    public string ModelId = string.Empty;									//资源模型Id
    public string FireEffect = string.Empty;
    public string ExplodeEffect = string.Empty;
    public string FireSound = string.Empty;
    public string ExplodeSound = string.Empty;
    public string SpSound1 = string.Empty;
    public string SpSound2 = string.Empty;
    //---
    public string Guid = string.Empty;										//子弹唯一标识
    public string Id = string.Empty;										//子弹所属模型

    /*****Emmitter Setting******/
    //---
    public string OwnerGuid = string.Empty;
    /// <summary>
    /// -1 is the value when no team is set. TimeLandmine compares this with MainGame.TeamID to
    /// choose the teammate or enemy animation.
    /// </summary>
    public int TeamId = -1;
    public float ExplodeRange;                                         //爆炸效果范围
    public float SenseRange;                                         //检测范围
    /// <summary>
    /// ShootPos and Rotation become the bullet transform's world position and rotation in
    /// BulletFactory.CreateBullet.
    /// </summary>
    public Vector3 ShootPos = Vector3.zero;
    public Quaternion Rotation = Quaternion.identity;
    public Vector3 OffsetX = Vector3.zero;
    public Quaternion DegreeY = Quaternion.identity;
    public string[] LinkageList = new string[0];
    //---
    public Vector3 HitPoint = Vector3.zero;
    //---
    public string BuffId = string.Empty;                                    //攻击使buff id
    public float BuffRate = 0;                                           //攻击使buff概率
    public string BuffIdForMe = string.Empty;                               //攻击使自身获得buff id
    public float BuffRateForMe = 0;                                      //攻击使自身获得buff概率
    public string Extra = string.Empty;

    /// <summary>
    /// Damage passed through Utility.ConvertToInt32; the float Damage remains the stored value.
    /// </summary>
    public int DamageInt
    {
        get
        {
            return Utility.ConvertToInt32(Damage);
        }
    }

    /// <summary>
    /// Builds a new instance field by field. Guid is not carried over and stays an empty string.
    /// LinkageList is an array, so the copy and data share the same array object. Vector3 and
    /// Quaternion are structs and are copied by value. A null data throws NullReferenceException on
    /// the first field read.
    /// </summary>
    public static BulletData Copy( BulletData data)
    {
        return new BulletData 
		{
            //---
            Id = data.Id,
            OwnerGuid = data.OwnerGuid,
            TeamId = data.TeamId,
            //---

            DamageType = data.DamageType,
            BulletType = data.BulletType,
            MoveSpeed = data.MoveSpeed,
            KeepTime = data.KeepTime,
            LifeTime = data.LifeTime,
            //---
            ShootPos = data.ShootPos,
            Rotation = data.Rotation,

            //---
            Special = data.Special,
            Special2 = data.Special2,
            //---
            Damage = data.Damage,
            DamageDecrease = data.DamageDecrease,
            //---
            FireEffect = data.FireEffect,
            ExplodeRange = data.ExplodeRange,
            SenseRange = data.SenseRange,

            //---
            BuffId = data.BuffId,
            BuffRate = data.BuffRate,

            //---
            BuffIdForMe = data.BuffIdForMe,
            BuffRateForMe = data.BuffRateForMe,

            ModelId = data.ModelId,
            ExplodeEffect = data.ExplodeEffect,
            Seed = data.Seed,

            FireSound = data.FireSound,
            ExplodeSound = data.ExplodeSound,
            SpSound1 = data.SpSound1,
            SpSound2 = data.SpSound2,

            OffsetX = data.OffsetX,
            DegreeY = data.DegreeY,
            LinkageList = data.LinkageList,
            Extra = data.Extra,

            HitPoint = data.HitPoint,
            Energy = data.Energy,
        };
    }
}

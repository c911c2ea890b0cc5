/*
 * Stores tunable character numbers as an asset created from the Character/Profile menu. `baseData`
 * holds one `BaseConfig` per entry. Most other values come in sets numbered 1 to 3, alongside a
 * few single values. The class only holds serialized data and neither reads nor checks it.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Character/Profile")]
public class CharacterProfile : ScriptableObject
{
    [Header("基础配置")]
    public BaseConfig[] baseData;
    [Header("跳跃")]
    public float jumpHeight=3;

    [Header("二段跳")]
    public float basejumpHeight2=3;
    /// <summary>
    /// Each numbered variant is a separate serialized value; choosing among them is left to the
    /// code that reads the asset.
    /// </summary>
    public float jumpHeight2_1 = 3;
    public float jumpHeight2_2 = 3;
    public float jumpHeight2_3 = 3;
    
    [Header("滑翔重力衰减")]
    public float basejumpHeight3=3;
    public float downGravity1 = 3;
    public float downGravity2 = 3;
    public float downGravity3 = 3;
    
    [Header("整体放慢")]
    public float totalSpeed1 = 0.7f;
    public float totalSpeed2 = 0.5f;
    public float totalSpeed3 = 0.3f;
    
    [Header("机关放慢")]
    public float trapSpeed1 = 0.8f;
    public float trapSpeed2 = 0.6f;
    public float trapSpeed3 = 0.4f;
    
    [Header("加速冲")]
    public float speedInterval1 = 0.5f;
    public float rushSpeed1 = 8;
    public float speedInterval2 = 0.5f;
    public float rushSpeed2 = 10;
    public float speedInterval3 = 0.5f;
    public float rushSpeed3 = 12;
    
    [Header("瞬移")]
    public float tranPortDistance1 = 2;
    public float tranPortDistance2 = 3;
    public float tranPortDistance3 = 4;

    [Header("加速跑")]
    public float rushAddSpeed = 1.5f;
    
    [Header("干扰")]
    public float distance1 =2;
    public float distance2=4;
    public float distance3=6;
    
    [Header("霸者")]
    public float speedUp=1.5f;


}

/// <summary>
/// Marked Serializable so Unity can show and save it as an element of the profile's `baseData`
/// array.
/// </summary>
[Serializable]
public class BaseConfig
{
    [Header("基础速度")]
    public float speed=3;
    
    [Header("CD限制")]
    public float intervalCD;

    [Header("次数限制")]
    public bool limitTime;
    public int useTimeLimit;

    [Header("充能限制")]
    public bool limitEnergy;
    public float energyCount;
}

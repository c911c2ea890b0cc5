/*
 * Holds the player's saved progress: money, level progress, cards, chest counts, chest-slot
 * timers, free-chest and unlock wait times, character unlock flags and per-character counts. It is
 * serializable and stored as JSON by the static data store, which creates a fresh one and calls
 * initFirstData when nothing is saved yet.
 */
using System;
using UnityEngine;
[System.Serializable ]
public class GameData
{
    //货币
    public int money;
    public int gameProcess;
    
    //跨天卡片
    public int crossLevelCard;


    //宝箱
    public int lv0_BoxCount;
    public int lv1_BoxCount;
    public int lv2_BoxCount;


    //宝箱打开
    public bool pos0_unlockEnable;
    public int pos0_unlockLev;
    public string pos0_startTime;
    public bool pos1_unlockEnable;
    public int pos1_unlockLev;
    public string pos1_startTime;
    public bool pos2_unlockEnable;
    public int pos2_unlockLev;
    public string pos2_startTime;


    //最后一次免费获得宝箱时间
    public string lastFreeTime;
    /// <summary>
    /// Holds the earliest time of the next ad unlock; the tap handler treats null as no wait and
    /// otherwise reads it with DateTime.Parse.
    /// </summary>
    public string lastUnlockCharacterTime;



    //角色解锁
    public bool chr0_Unlock;
    /// <summary>
    /// The random level reward only checks flags 1 through 11.
    /// </summary>
    public bool chr1_Unlock;
    public bool chr2_Unlock;
    public bool chr3_Unlock;
    public bool chr4_Unlock;
    public bool chr5_Unlock;
    public bool chr6_Unlock;
    public bool chr7_Unlock;
    public bool chr8_Unlock;
    public bool chr9_Unlock;
    public bool chr10_Unlock;
    public bool chr11_Unlock;

    //角色碎片
    public int chr0_Count;
    public int chr1_Count;
    public int chr1_1_Count;
    public int chr1_2_Count;
    public int chr2_Count;
    public int chr2_1_Count;
    public int chr2_2_Count;
    public int chr3_Count;
    public int chr3_1_Count;
    public int chr3_2_Count;
    public int chr4_Count;
    public int chr4_1_Count;
    public int chr4_2_Count;
    public int chr5_Count;
    public int chr6_Count;
    public int chr6_1_Count;
    public int chr6_2_Count;
    public int chr7_Count;
    public int chr7_1_Count;
    public int chr7_2_Count;
    public int chr8_Count;
    public int chr9_Count;
    public int chr9_1_Count;
    public int chr9_2_Count;
    public int chr10_Count;
    public int chr11_Count;

    /// <summary>
    /// 第一次进游戏初始化数据
    /// </summary>
    public void initFirstData() {

        // Only these fields are reset; the rest keep the defaults of a new instance, so strings
        // stay null and the other flags false.
        money = 0;
        gameProcess = 0;
        crossLevelCard = 0;
        lv0_BoxCount = 0;
        lv1_BoxCount = 0;
        lv2_BoxCount = 0;
        pos0_unlockEnable = false;
        pos1_unlockEnable = false;
        pos2_unlockEnable = false;

    }
  

}

/*
 * Serializable save record for the player's progress, currencies, upgrade and mastery levels, pets
 * and their buff timers, achievement counters, tutorial state and sound settings. Most fields use
 * Anti-Cheat Toolkit obscured types, so their values are not held in plain form in memory. Only
 * AchieveLv, FxOn and BgmOn are ordinary types. The class has no logic of its own; other code
 * fills it and reads it back.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class CatData
{
    public ObscuredInt MapType;
    
    //에너지 절약 모드
    public ObscuredBool isVIP;
    public ObscuredBool isSaveBattery;
    public ObscuredBool skipAds;
    public ObscuredBool isFail; // 보스에서 실패 했는지 여부
    public ObscuredBool Gift1; // 시작하자마자 승천석
    public ObscuredBool Gift2; // 승천석 2배

    /// <summary>
    /// Pets, BuyPets and the three Mastery arrays have no initializer, so they stay null until
    /// other code sizes and assigns them. AchieveLv and the two lists start allocated.
    /// </summary>
    public ObscuredBool[] Pets; // 구입 했는지 체크
    public ObscuredBool[] BuyPets; // 구입해서 착용했는지 체크

    public ObscuredFloat buffTime_speed; // 펫 적용 남은 시간
    public ObscuredFloat buffTime_Atk; // 펫 적용 남은 시간
    public ObscuredFloat buffTime_Coin; // 펫 적용 남은 시간
    
    //승천
    public ObscuredInt MaxFloor; // 승천석 얻는 용도 점수
    public ObscuredInt AscendNum; // 승천 횟수
    public ObscuredInt AscendMaxF;
    
    public ObscuredInt Ascend_Atk_Lv;
    public ObscuredInt Ascend_Skill_Lv;
    public ObscuredInt Ascend_Armor_Lv;
    public ObscuredInt Ascend_Coin_Lv;
    public int[] AchieveLv = new int[7];
    
    // 재화
    public ObscuredInt Can;
    public ObscuredInt Gem;
    /// <summary>
    /// Fish, Coin, LastTime and CharacterExpCurrent are stored as obscured strings rather than
    /// numbers, so any arithmetic on them needs a parse step first.
    /// </summary>
    public ObscuredString Fish;
    public ObscuredInt Floor;
    public ObscuredInt CharacterLv;
    public ObscuredString Coin;
    public ObscuredString LastTime;
    
    public ObscuredString lastday; // 마지막으로 접속한 날짜
    public ObscuredInt day10; //0~ (최대 10) day1~6 모두 받았을때 day7 [10]
    
    // 업 적 기록 관련
    public ObscuredInt SkillUseNum; // 스킬 사용 횟수
    public ObscuredInt KillMonNum; // 몬스터 처치 횟수
    public ObscuredInt KillBossNum; // 보스 처치 횟수
    public ObscuredInt Battle; //전투 횟수
    
    public ObscuredString CharacterExpCurrent;// 경험도
    
    public ObscuredInt Lv_Weapon;
    public ObscuredInt Lv_Armor;
    public ObscuredInt Lv_Hood;
    public ObscuredInt Helmet;
    public ObscuredInt Tail;
    public ObscuredInt Aura;
    public List<ObscuredInt> MyHelmets = new List<ObscuredInt>(); // 내가 가진 투구 목록
    public List<ObscuredInt> MyTails = new List<ObscuredInt>(); // 내가 가진 꼬리 목록

    // 튜토리얼 진행 여부
    public ObscuredBool TutoComplete;
    public ObscuredInt Tutoprogress;

    // 마스터리 포인트
    public ObscuredInt[] Mastery_Offense;
    public ObscuredInt[] Mastery_Defense;
    public ObscuredInt[] Mastery_Utility;

    // 사운드 유무
    public bool FxOn;
    public bool BgmOn;
}

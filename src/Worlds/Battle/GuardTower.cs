/*
 * Runs a night raid guard tower. After the battle start message, it drains or refills an energy
 * value each frame from the heroes, enemies and night soldiers in its alert areas, turning its
 * light off at zero and back on at 50. While lit, towers in its tower alert area get an effect and
 * their soldiers lose a buff. While dark, that buff returns unless another guard tower lights the
 * tower, and night soldiers detonate one per frame. DeathMax detonations stop its logic, and
 * DeathMax GuardEffect arrivals swap in the destroyed visuals.
 */
using System;
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Worlds.Battle
{
    /// <summary>
    /// 哨塔警戒类
    /// </summary>
    public class GuardTower : MonoBehaviour
    {
        public Image uPower;
        public GameObject TownImage;
        public GameObject PowerPanel;
        public GameObject TownLight;
        public GameObject GuardTownDead;

        /// <summary>
        /// Despite the header, Power is the current energy; every display divides it by 100, so 45
        /// fills the bar to 0.45.
        /// </summary>
        [Header("能量最大值")]
        public float Power = 100f;
        public bool Switch = true;
        [Header("士兵警戒框")]
        public Soldier.GuardTowerAlertComponent alert;
        [Header("开灯状态下，哨塔每秒减少能量")]
        public int BaseReduceValue = 1;
        [Header("普通敌方单位在哨塔区域，每秒减少的能量")]
        public int EnemyReduceValue = 2;
        [Header("普通敌方单位在哨塔区域，减少能量单位上限")]
        public int EnemyReduceCount = 5;

        [Header("特殊敌方单位在哨塔区域，每秒减少的能量")]
        public int SpecialReduceValue = 1;
        [Header("特殊敌方单位在哨塔区域，减少能量单位上限")]
        public int SpecialReduceCount = 5;

        [Header("英雄在哨塔范围的时候，每秒增加的能量")]
        public int HeroAddValue = 3;
        [Header("塔警戒框")]
        public Soldier.GuardTowerAlertComponent alertTowner;

        /// <summary>
        /// A single flag, not a count, so any hero exit clears it even if another hero is still
        /// inside.
        /// </summary>
        [SerializeField, Header("是否有英雄士兵在警戒状态")]
        private bool HasHero = false;

        /// <summary>
        /// Index i pairs with _towerEffects[i]; only tower types accepted by isAlertTower are
        /// stored.
        /// </summary>
        [SerializeField]
        private List<TowerBase> _towers = new List<TowerBase>();       //士兵处于塔中的塔数组

        [SerializeField]
        private List<TowerEffectSelect> _towerEffects = new List<TowerEffectSelect>();     //塔的特效

        [SerializeField]
        private List<SoldierBase> _nightSoldiers = new List<SoldierBase>();        //进入到特定区域世界的士兵数量


        /// <summary>
        /// DeathCount counts detonations toward Death, DeathAnimaCount counts GuardEffect arrivals
        /// toward DeathAnima; both compare with DeathMax.
        /// </summary>
        [SerializeField]
        int DeathMax = 5;       //摧毁后，最大死亡数量
        int DeathCount = 0;
        [SerializeField]
        private List<Transform> DeathPos = new List<Transform>();
        private List<GameObject> TowerEffects = new List<GameObject>();
        int DeathAnimaCount = 0;       //死亡动画数量
        bool IsDeath = false;
        bool IsStart = false;
        private BattleWorld _world;

        void Start()
        {
            SetAlert();
        }

        private void SetAlert()
        {
            alertTowner.OnTowerEnter = onTowerEnter;
            alertTowner.OnTowerExit = onTowerExit;

            alert.OnHeroEnter = onHeroEnter;
            alert.OnHeroExit = onHeroExit;

            alert.OnNightSoliderEnter = onNightSoliderEnter;
            alert.OnNightSoliderExit = onNightSoliderExit;

            TownLight.SetActive(true);


            // The current world must be a BattleWorld, otherwise the cast gives null and the Add
            // call throws.
            _world = EVLARO.Play.WorldBase.Current as BattleWorld;
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_Start, StartBattle);
        }

        //搜索哨塔
        [SerializeField]
        List<GuardTower> guardTowers = new List<GuardTower>();
        private void SearchGuardTower()
        {
            // Searches the parent's whole subtree, so only guard towers under the same parent are
            // collected; this tower is skipped.
            GuardTower[] ss = this.transform.parent.GetComponentsInChildren<GuardTower>();
            foreach (var item in ss)
            {
                if (item != this)
                {
                    guardTowers.Add(item);
                }
            }
        }

        private void StartBattle(object obj)
        {
            IsStart = true;
            // Unsubscribing keeps the start to a single run; a repeat would append the sibling
            // towers again.
            _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_Start, StartBattle);

            //搜索场景中其他的灭塔
            SearchGuardTower();   
        }

        /// <summary>
        /// Called every frame while the light is off and handles at most one night soldier per
        /// frame, taken from the front of the list.
        /// </summary>
        private void HurtSkill()
        {
            if (IsDeath || _nightSoldiers.Count == 0)
            {
                return;
            }

            // Dead soldiers are dropped without counting toward DeathCount.
            if (_nightSoldiers [ 0 ].IsDeath )
            {
                _nightSoldiers.RemoveAt(0);
                return;
            }

            NightRaidBoom NB = (NightRaidBoom)_nightSoldiers[0].skillManager.Get(SkillNames.NightRaidBoom);
            // The soldier is removed whether or not it has the skill, so one without it is
            // consumed with no effect.
            _nightSoldiers.RemoveAt(0);

            if (NB == null)
            {
                return;
            }

            // The count is passed before incrementing, so detonations receive 0 through DeathMax -
            // 1, that is 0 to 4 at the default 5.
            NB.Boom(this,DeathCount);
            DeathCount++;
            if (DeathCount == DeathMax)
            {
                Death();
            }
        }

        public void ShowGuardEffect(Vector3 _pos, int posid)
        {
            // Loads and instantiates synchronously, blocking the frame until ready; posid must be
            // a valid index into DeathPos.
            GameObject _GuardEffect = Addressables.InstantiateAsync("NightRaidPart/GuardEffect.prefab", null).WaitForCompletion();
            _GuardEffect.transform.position = _pos;
            _GuardEffect.transform.SetParent(this.transform.parent);

            _GuardEffect.GetComponent<GuardEffect>().Init(this, DeathPos[posid].position);

            // Tracked so DeathAnima can hide and destroy every flying effect at once.
            TowerEffects.Add(_GuardEffect);
        }

        private void Death()
        {
            IsDeath = true;
            // Update returns before reading alert.Targets once IsDeath is set, so the nulled field
            // is not read there.
            Destroy(alert.gameObject);
            alert = null;
        }

        public void Hurt()
        {
            DeathAnimaCount++;
            // Uses ==, so arrivals past DeathMax do nothing further.
            if (DeathAnimaCount == DeathMax)
            {
                DeathAnima();
            }
        }
        private void DeathAnima()
        {
            this.enabled = false;
            for (int i = 0; i < TowerEffects.Count; i++)
            {
                TowerEffects[i].SetActive(false);
                Destroy(TowerEffects[i]);
            }
            AudioManagerSource.I.PlayAsync("SFX_War_29");

            PowerPanel.gameObject.SetActive(false);
            GuardTownDead.SetActive(true);
            TownImage.SetActive(false);
        }

        private void OpenLight()
        {
            Switch = true;
            SyncDebuff();
            TownLight.SetActive(true);
        }

        private void CloseLight()
        {
            Switch = false;
            // Power restarts from 0, so relighting needs a hero: at HeroAddValue 3, with no base
            // drain while dark, reaching 50 takes about 16.7 seconds.
            Power = 0f;
            SyncDebuff();
            SyncPowerShow(Power, 100f);
            TownLight.SetActive(false);
        }

        void Update()
        {
            if (IsDeath || !IsStart)
            {
                return;
            }

            //关灯自动减少 
            if (Switch == true)
            {
                if (Power <= 0f)
                {
                    CloseLight();
                    return;
                }

                // With no hero, the drain per second is BaseReduceValue plus the capped enemy and
                // night soldier terms; at defaults, 7 enemies and 2 night soldiers give 1 + 5*2 +
                // 2*1 = 13, emptying 100 in about 7.7 seconds.
                Power -= BaseReduceValue * Time.deltaTime;
                if (HasHero == false)
                {
                    if (alert.Targets.Count > EnemyReduceCount)
                    {
                        Power -= EnemyReduceCount * EnemyReduceValue * Time.deltaTime;
                    }
                    else
                    {
                        Power -= alert.Targets.Count * EnemyReduceValue * Time.deltaTime;

                    }

                    if (_nightSoldiers.Count > SpecialReduceCount)
                    {
                        Power -= SpecialReduceCount * SpecialReduceValue * Time.deltaTime;
                    }
                    else
                    {
                        Power -= _nightSoldiers.Count * SpecialReduceValue * Time.deltaTime;
                    }
                }
                else
                {
                    // The cap is checked before adding, so Power can end up to one frame's gain
                    // above 100; the net gain at defaults is 3 - 1 = 2 per second.
                    if (Power <= 100)
                    {
                        Power += HeroAddValue * Time.deltaTime;
                    }
                }

                SyncPowerShow(Power, 100f);

            }
            else//关灯启灯状态
            {
                // The light goes off at 0 and comes back only at 50, so it cannot flicker around a
                // single threshold.
                if (Power >= 50f)
                {
                    OpenLight();
                }
                else
                {
                    if (HasHero && Power<=100)
                    {
                        Power += HeroAddValue * Time.deltaTime;
                        SyncPowerShow(Power, 100f);
                    }

                    HurtSkill();
                }
            }

            
        }


        //显示哨塔的能量值
        private void SyncPowerShow(float curValue, float maxValue)
        {
            if (uPower == null)
            {
                Debug.LogError("能量Image为空");
                return;
            }
            uPower.fillAmount = curValue / maxValue;
        }



        //同步塔的特效
        private void SyncShowEffect()
        {
            // Grows the effect pool to match the tower list; it never shrinks, and entries are
            // reused by index.
            while (_towerEffects.Count < _towers.Count)
            {
                GameObject effect =
                    Addressables.InstantiateAsync("NightRaidPart/TowerEffect.prefab", null).WaitForCompletion();
                TowerEffectSelect tes = effect.GetComponent<TowerEffectSelect>();
                tes.transform.SetParent(this.transform.parent);
                _towerEffects.Add(tes);
            }

            for (int i = 0; i < _towers.Count; i++)
            {
                if (Switch == true)
                {
                    // Registering here lets the SyncDebuff of any guard tower see that this tower
                    // is lit.
                    if (!_towers[i].TowerNightLight.Contains(this))
                    {
                        _towers[i].TowerNightLight.Add(this);
                    }

                    // Placed 5 units below the tower; BaseTower() picks the HaveTower or NoTower
                    // visual.
                    _towerEffects[i].transform.position = _towers[i].transform.position + new Vector3(0, -5, 0);
                    _towerEffects[i].gameObject.SetActive(true);
                    _towerEffects[i].Sync(_towers[i].TowerType.BaseTower());
                }
                else
                {
                    if (_towers[i].TowerNightLight.Contains(this))
                    {
                        _towers[i].TowerNightLight.Remove(this);
                    }
                    _towerEffects[i].gameObject.SetActive(false);
                }
            }
        }

        public static bool isAlertTower(TowerType TowerType)
        {
            switch (TowerType)
            {
                case TowerType.Archer:
                case TowerType.Caster:
                case TowerType.Barracks:
                case TowerType.Artillery:
                case TowerType.Ruins:
                case TowerType.Base:
                    {
                        return true;
                    }
            }

            return false;
        }

        /// <summary>
        /// 选择光塔上的士兵
        /// </summary>
        public void SyncDebuff()
        {
            // Refreshes TowerNightLight first, so the dark branch below sees whether another guard
            // tower still lights each tower.
            SyncShowEffect();
            for (int i = 0; i < _towers.Count; i++)
            {
                if (_towers[i].TopSoldiers.Count > 0)
                {
                    for (int j = 0; j < _towers[i].TopSoldiers.Count; j++)
                    {
                        if (Switch == true)
                        {
                            // ArtilleryTower4Behaviour towers use buff 223 and all others 224, the
                            // same pairing NightRaidPart adds when a soldier is created on a
                            // tower.
                            if (_towers[i].TowerBehaviour is ArtilleryTower4Behaviour)
                            {
                                if (_towers[i].TopSoldiers[j].buffManager.HaveBuffId(223))
                                {
                                    _towers[i].TopSoldiers[j].buffManager.Remove(223);
                                }
                            }
                            else
                            {
                                if (_towers[i].TopSoldiers[j].buffManager.HaveBuffId(224))
                                {
                                    _towers[i].TopSoldiers[j].buffManager.Remove(224);
                                }
                            }
                        }
                        else
                        {
                            // A tower still lit by any guard tower keeps its soldiers free of the
                            // buff.
                            if (_towers[i].TowerNightLight.Count <= 0)
                            {
                                if (_towers[i].TowerBehaviour is ArtilleryTower4Behaviour)
                                {
                                    if (!_towers[i].TopSoldiers[j].buffManager.HaveBuffId(223))
                                    {
                                        _towers[i].TopSoldiers[j].buffManager.AddFromTower(_towers[i], SkillNames.None, 223);
                                    }
                                }
                                else
                                {
                                    if (!_towers[i].TopSoldiers[j].buffManager.HaveBuffId(224))
                                    {
                                        _towers[i].TopSoldiers[j].buffManager.AddFromTower(_towers[i], SkillNames.None, 224);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        private void onTowerEnter(TowerBase obj)
        {
            // Non-alert towers are not stored but still trigger the delayed syncs.
            if (isAlertTower(obj.TowerType))
            {
                _towers.Add(obj);
            }
            if (Switch)
            {
                // Invoke calls SyncDebuff by its string name after 1 and 2 seconds; renaming that
                // method breaks these calls without a compile error.
                Invoke("SyncDebuff", 1);
            }
            Invoke("SyncDebuff", 2);
        }

        private void onTowerExit(TowerBase obj)
        {
            // Removal comes before SyncDebuff, so that sync no longer visits the exiting tower.
            _towers.Remove(obj);
            SyncDebuff();
        }

        private void onNightSoliderEnter(SoldierBase obj)
        {
            // Duplicates are ignored, so each soldier fills one slot in the drain count and the
            // HurtSkill queue.
            if (!_nightSoldiers.Contains(obj))
            {
             _nightSoldiers.Add(obj);
            }
        }
        private void onNightSoliderExit(SoldierBase obj)
        {
            if (_nightSoldiers.Contains(obj))
            {
                _nightSoldiers.Remove(obj);
            }
        }
        private void onHeroEnter()
        {
            HasHero = true;
        }

        private void onHeroExit()
        {
            HasHero = false;
        }
    }

}

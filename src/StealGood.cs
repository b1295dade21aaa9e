/*
 * Drives an eagle that carries a battle good to the cart base. Init aims at a point 100 units
 * above the cart base and plays the appear animation. When it completes, CreateGood either
 * dismisses the eagle because the hero is gone or dead, or swaps the original good for a new icon
 * under GoodParent and starts FlyEagle. After the flight, PlayEnd plays disappear while DisEagle
 * lowers the icon and then destroys the eagle.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Worlds.Battle.Good;

public class StealGood : MonoBehaviour
{
    [SerializeField] private GameObject GoodParent;
    [SerializeField] private SkeletonGraphic Ying;
    /// <summary>
    /// 移动的速度
    /// </summary>
    private float myspeed = 150;
    /// <summary>
    /// 到达判定距离
    /// </summary>
    private float sqrArriveDistance = 10;
    
    Worlds.Battle.BattleWorld _world;
    Transform _goodIcon;
    Worlds.Battle.GoodIcon good;
    Vector3 _Target;
    Vector3 _StartPos;
    //本来的英雄兵
    Worlds.Battle.SoldierBase _Hero;
    Worlds.Battle.Good.GoodType _GoodType;
    GoodBase _good;
    public void Init(Worlds.Battle.BattleWorld world,GoodBase good,Worlds.Battle.SoldierBase hero)
    {
        _world = world;
        _Hero = hero;
        _good = good;
        _GoodType = good.GoodType;
        _Target = _world.Terrain.CartBases.transform.position;
        _Target = new Vector3(_Target.x, _Target.y + 100, _Target.z);
        // Starting to the right of the target mirrors the object with a 180° Y rotation.
        if (transform.position.x - _Target.x > 0)
        {
            transform.localEulerAngles = new Vector3(0, 180, 0);
        }
        var anim = Ying.AnimationState.SetAnimation(0, "appear", false);
        anim.Complete += Anim_Complete;
    }

    private void Anim_Complete(Spine.TrackEntry trackEntry)
    {
        CreateGood();
    }

    void CreateGood()
    {
        // With a dead or missing hero, no icon is made and the eagle destroys itself when
        // disappear completes.
        if (_Hero == null||_Hero.IsDeath)
        {
            var anim = Ying.AnimationState.SetAnimation(0, "disappear", false);
            anim.Complete += EagleDis;
            return;
        }

        // Reparenting to the terrain happens first; WaitForCompletion then blocks until the prefab
        // named by the good type's integer value is instantiated.
        transform.SetParent(_world.Terrain.transform);
        var instObj = Addressables
            .InstantiateAsync(string.Format("Battle/Comp/GoodIcon/{0}.prefab", (int)_GoodType),
                _goodIcon, instantiateInWorldSpace: false,trackHandle:true).WaitForCompletion();
        good = instObj.GetComponent<Worlds.Battle.GoodIcon>();
        good.transform.SetParent(GoodParent.transform);
        instObj.transform.localPosition = Vector3.zero;
        good.ShowOnSolderHead();
        // The original good is unlinked from its soldier and destroyed, so only the new icon
        // remains.
        _good.Soldier = null;
        Destroy(_good.gameObject);
        Ying.AnimationState.SetAnimation(0, "Walk_S", true);
        StartCoroutine(FlyEagle());
    }

    void EagleDis(Spine.TrackEntry trackEntry)
    {
        Destroy(this.gameObject);
    }

    IEnumerator FlyEagle()
    {
        while ((this._Target - this.transform.position).sqrMagnitude > this.sqrArriveDistance)
        {
            // MoveTowards never overshoots the target and moves at most 150 × deltaTime units per
            // frame.
            this.transform.position = Vector3.MoveTowards(this.transform.position, this._Target,
                this.myspeed * Time.deltaTime);
            yield return null;
        }

        PlayEnd();
    }

    void PlayEnd()
    {
        Ying.AnimationState.SetAnimation(0, "disappear", false);
        StartCoroutine(DisEagle());
    }

    IEnumerator DisEagle()
    {
        // Target minus 100 is the cart base position read in Init, so the icon comes to rest there
        // before the eagle object is destroyed.
        while ((this._Target - new Vector3(0, 100, 0) - this.good.transform.position).sqrMagnitude >
               this.sqrArriveDistance)
        {
            this.good.transform.position = Vector3.MoveTowards(this.good.transform.position,
                this._Target - new Vector3(0, 100, 0),
                this.myspeed * Time.deltaTime);
            yield return null;
        }

        Destroy(this.gameObject);
    }
}

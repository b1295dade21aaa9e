/*
 * Stores a bullet in Init, then starts the overridable LogicRun coroutine through CoroutineHelper;
 * _world and attackData both read through that bullet.
 */
using System.Collections;
using EVLARO.Core;
using UnityEngine;
using Worlds.Battle;
using Worlds.Battle.Bullet;

public class BallisticBase : MonoBehaviour
{
    public BulletBase Bullet { get; private set; }
    /// <summary>
    /// Unlike attackData, this has no null check, so reading it before Init throws.
    /// </summary>
    public BattleWorld _world => Bullet._world;
    public BulletAttackData attackData => Bullet?.AttackData;
    
    public void Init(BulletBase bullet)
    {
        this.Bullet = bullet;
        CoroutineHelper.Start(LogicRun());
    }

    public virtual IEnumerator LogicRun()
    {
        yield return null;
    }
}

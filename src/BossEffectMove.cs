/*
 * Moves this object from a start to an end position at a fixed speed scaled by the battle world's
 * delta time, then passes the bounty to MoveToEnd and destroys itself.
 */
using System;
using EVLARO.Core;
using UnityEngine;
using System.Collections;
using Worlds.Battle;

public class BossEffectMove : MonoBehaviour
{
    public Action<int> MoveToEnd;
    public void Init(Vector3 _startPos,Vector3 _endPos,BattleWorld battleWorld,int Bounty,float speed)
    {
        transform.position = _startPos;
        StartCoroutine(Move(_endPos,battleWorld,Bounty,speed));
    }

    private IEnumerator Move(Vector3 EndPos,BattleWorld World,int Bounty, float speed)
    {
        // Vector3.MoveTowards never overshoots, so the last step lands on EndPos and this loop
        // ends.
        while (!transform.position.Approximately(EndPos))
        {
            var targetPos = Vector3.MoveTowards(transform.position, EndPos, speed * World.WorldDeltaTime);
            transform.position = targetPos;
            yield return null;
        }
        MoveToEnd?.Invoke(Bounty);
        Destroy(gameObject);
    }
}

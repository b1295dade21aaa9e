/*
 * MonoBehaviour trigger that takes over the first hero soldier to enter its 2D collider, hides it,
 * and shows a separate Spine object that walks to AttackPos and attacks before the real hero is
 * shown again there. OnTriggerEnter2D picks HeroId from the soldier type. ToAttack calls
 * ForciblyMove toward AttackPos, hides the hero and activates the matching animation object at the
 * hero's position. waitAttack walks that object to AttackPos at 80 units per second, then
 * waitAnima plays the attack and restores the real hero. End marks that an attack has begun, and
 * IsEndAttack is set only once the whole sequence is done.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;

public class HeBoAttack : MonoBehaviour
{
    /// <summary>
    /// Polled by CanAttack; becomes true only after the real hero has been shown again.
    /// </summary>
    public bool IsEndAttack;
    public Transform AttackPos;
    public SkeletonGraphic heroAnim;
    public SkeletonGraphic HeroAnim_Xiu;
    public SkeletonGraphic HeroAnim_Jin;
    public SkeletonGraphic HeroAnim_Fa;
    public SkeletonGraphic HeroAnim_An;
    /// <summary>
    /// Holder used for HeroId 1; its first child carries the SkeletonGraphic, which is why both
    /// coroutines call GetChild(0) for that id.
    /// </summary>
    public GameObject HeroXiuPos;
    /// <summary>
    /// Not reset between entries, so a soldier type outside the five cases keeps the previous id,
    /// or 0 on the first entry.
    /// </summary>
    int HeroId;
    /// <summary>
    /// The hidden real hero, shown again at the animation object's final position.
    /// </summary>
    private GameObject heroReal;

    /// <summary>
    /// Public so HeBoTurn can set it and close this trap once its turn has passed.
    /// </summary>
    public bool End;
    private void OnTriggerEnter2D(Collider2D collision)
    {
         // Only soldiers whose type is also a key in GlobalConfig.HeroConfigs count; other
         // soldiers pass through.
         if (collision.GetComponent<Worlds.Battle.SoldierBase>() != null && GlobalConfig.HeroConfigs.ContainsKey(collision.GetComponent<Worlds.Battle.SoldierBase>().Config.SoldierType))
        { //英雄到达

            Debug.Log(collision.name);
            if (!End)
            {
                switch (collision.GetComponent<Worlds.Battle.SoldierBase>().Config.SoldierType)
                {
                    case "黎朝使者万朔":
                        HeroId = 0;
                        break;
                    case "修仙者黎渊":
                        HeroId = 1;
                        break;
                    case "龙门客栈老板娘金镶玉":
                        HeroId = 2;
                        break;
                    case "通乾宝局发财":
                        HeroId = 3;
                        break;
                    case "安西白首":
                        HeroId = 4;
                        break;

                }
                ToAttack(collision.gameObject);
            }
            // Disabled after any hero enters, even when End was already true; nothing here enables
            // it again.
            GetComponent<BoxCollider2D>().enabled = false;
        }
    }
    public void ToAttack(GameObject hero)
    {
        hero.GetComponent<Worlds.Battle.Soldier.MoveComponent>().ForciblyMove(AttackPos.position);
        hero.gameObject.SetActive(false);
        heroReal = hero;
        End = true;
        // Each branch puts its animation object at the hero's current position, where the walk to
        // AttackPos starts.
        if (HeroId == 0)
        {
            heroAnim.transform.position = hero.transform.position;
            heroAnim.gameObject.SetActive(true);
            StartCoroutine(waitAttack(heroAnim.gameObject));
        }
        else if (HeroId == 1)
        {
            HeroXiuPos.transform.position = hero.transform.position;
            HeroXiuPos.gameObject.SetActive(true);
            StartCoroutine(waitAttack(HeroXiuPos.gameObject));
        }
        else if (HeroId == 2)
        {
            HeroAnim_Jin.transform.position = hero.transform.position;
            HeroAnim_Jin.gameObject.SetActive(true);
            StartCoroutine(waitAttack(HeroAnim_Jin.gameObject));
        }
        else if (HeroId == 3)
        {
            HeroAnim_Fa.transform.position = hero.transform.position;
            HeroAnim_Fa.gameObject.SetActive(true);
            StartCoroutine(waitAttack(HeroAnim_Fa.gameObject));
        }
        else if (HeroId == 4)
        {
            HeroAnim_An.transform.position = hero.transform.position;
            HeroAnim_An.gameObject.SetActive(true);
            StartCoroutine(waitAttack(HeroAnim_An.gameObject));
        }
    }

    IEnumerator waitAttack(GameObject hero)
    {
        // Units per second scaled by Time.deltaTime; at 60 fps each step is about 80 × 0.0167 ≈
        // 1.33 units.
        float speed = 80;
        Vector3 endPoint = AttackPos.position;
        SkeletonGraphic skeletonGraphic=null;
        if (HeroId == 1)
        {
            skeletonGraphic = hero.transform.GetChild(0).GetComponent<SkeletonGraphic>();
        }
        else
        {
            skeletonGraphic = hero.GetComponent<SkeletonGraphic>();
        }
        skeletonGraphic.AnimationState.SetAnimation(0, "General/Walk_S", true);
        while (true)
        {
            hero.transform.position = Vector3.MoveTowards(hero.transform.position, endPoint, speed * Time.deltaTime);
            // A squared distance below 2 means within about 1.41 units; MoveTowards never
            // overshoots, so the loop ends on arrival.
            if ((endPoint - hero.transform.position).sqrMagnitude < 2f)
            {
                // Yielding the nested coroutine keeps this one alive until the attack sequence
                // ends.
                yield return StartCoroutine(waitAnima(hero));
                yield break;
            }
            yield return null;
        }
    } 
    IEnumerator waitAnima(GameObject hero)
    {
        SkeletonGraphic sa;
        if (HeroId == 1)
        {
            sa = hero.transform.GetChild(0).GetComponent<SkeletonGraphic>();
        }
        else
        {
            sa = hero.GetComponent<SkeletonGraphic>();
        }
        if (HeroId == 1)
        {
            sa.AnimationState.SetAnimation(0, "General/AttackThrow1_S", false);
            // The wait equals the clip's duration from the skeleton data, so the attack plays
            // through before the stand pose.
            float timer = sa.skeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation("General/AttackThrow1_S").Duration;
            yield return new WaitForSeconds(timer);
        }
        else
        {
            sa.AnimationState.SetAnimation(0, "General/AttackMelee2_S", false);
            float timer = sa.skeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation("General/AttackMelee2_S").Duration;
            yield return new WaitForSeconds(timer);
        }
       
        // Only 0.2 s passes between the real hero reappearing and the animation object hiding.
        sa.AnimationState.SetAnimation(0, "General/Stand_S", false);
        float timer1 = sa.skeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation("General/Stand_S").Duration;
        heroReal.transform.position = hero.transform.position;
        heroReal.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        hero.gameObject.SetActive(false);
        // Set last, so CanAttack sees it only after the real hero is back in play.
        IsEndAttack = true;
    }
}

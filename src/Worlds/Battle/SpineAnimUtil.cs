/*
 * Maps a soldier's animation state and facing angle to a Spine animation name, a flip flag and the
 * angle range that choice holds for. GetAnimName first looks for a matching entry in a redirect
 * table and otherwise builds a name from fixed rules. Those rules use four sectors for movement
 * clips and six for attacks and directed skills, and give the remaining states a single side clip
 * mirrored on the left half. Angles are degrees in [0, 360) measured clockwise from up, the same
 * convention DirectionID and V2R use, and inRange/InRange treat each range as half-open and
 * wrapping past 360.
 */
using Spine;
using UnityEngine;

namespace Worlds.Battle
{ 
    public static class SpineAnimUtil
    {
        /// <summary>
        /// Splits the circle into eight 45° sectors counted clockwise from up and returns the
        /// sector index 0–7. For example (1, 0) gives angle 90, which falls in [90, 135), so sector
        /// 2; (-1, 0) gives 360 − 90 = 270, so sector 6.
        /// </summary>
        public static int DirectionID(Vector2 dir)
        {
            const int max = 8;

            // Vector3.Angle only returns 0–180, so the sign of x picks the half: the right half
            // keeps the angle and the left half maps to 360 minus it.
            dir = dir.normalized;
            float ang = 0;
            if (dir.x >= 0)
            {
                ang = Vector3.Angle(Vector3.up, dir);
            }
            else
            {
                ang = 360 - Vector3.Angle(Vector3.up, dir);
            }

            // 360 / 8 is integer division, giving exactly 45.
            float avg = 360 / max;
            float start = 0;
            for (var i = 0; i < max; ++i)
            {
                var avgmin = i * avg + start;
                var avgmax = (i + 1) * avg + start;
                if (ang >= avgmin && ang < avgmax)
                {
                    return i;
                }
            }
            // Reached when the left-half branch yields exactly 360, which points the same way as
            // 0, so it is treated as sector 0.
            return 0;
        }

        private static string GeneralAnimName(SpineAnimNames AnimName)
        {
            // Plain non-directional name: the enum value's name under General, so Walk_F becomes
            // "General/Walk_F".
            return string.Format("General/{0}", AnimName);
        }

        /// <summary>
        /// Builds a six-direction name such as "General/AttackMelee1_SR" for the sector of rotate.
        /// If the skeleton lacks it, it falls back to the side clip "General/AttackMelee1_S",
        /// mirrored when rotate is in [180, 360), and sets rotateRange to zero, which InRange reads
        /// as the whole circle.
        /// </summary>
        private static string GeneralAnimName(ref bool flip, ref Vector2 rotateRange, ExposedList<Spine.Animation> Animations, SpineAnimNames animName, float rotate)
        {
            string dirName = RotateDirName(ref rotateRange, rotate);
            string an = string.Format("General/{0}_{1}", animName, dirName);
            // Exists matches by exact name, and only the directional name is checked; the _S
            // fallback is returned without a check.
            if (!Animations.Exists((Spine.Animation anim) => { return anim.Name == an; }))
            {
                an = string.Format("General/{0}_S", animName);
                // inRange(rotate, 180, 0) wraps, so it is true exactly for [180, 360), the left
                // half.
                flip = inRange(rotate, 180, 0);
                rotateRange = Vector2.zero;
            }
            else
            {
                // A directional clip found in the skeleton is played unmirrored.
                flip = false;
            }

               
            return an;
        }

        /// <summary>
        /// Picks one of six 60° sectors and writes its bounds into rotateRange; for example rotate
        /// 130 gives "FR" and (120, 180). A rotate outside [0, 360) matches no branch, so the name
        /// is empty and rotateRange is left as passed in; the caller's existence check then tests a
        /// name ending in '_'.
        /// </summary>
        private static string RotateDirName(ref Vector2 rotateRange, float rotate)
        {
            string dirName = "";
            // BR
            if (inRange(rotate, 0, 60))
            {
                dirName = "BR";
                rotateRange = new Vector2(0, 60);
            }
            // SR
            else if (inRange(rotate, 60, 120))
            {
                dirName = "SR";
                rotateRange = new Vector2(60, 120);
            }
            // FR
            else if (inRange(rotate, 120, 180))
            {
                dirName = "FR";
                rotateRange = new Vector2(120, 180);
            }
            // FL
            else if (inRange(rotate, 180, 240))
            {
                dirName = "FL";
                rotateRange = new Vector2(180, 240);
            }
            // SL
            else if (inRange(rotate, 240, 300))
            {
                dirName = "SL";
                rotateRange = new Vector2(240, 300);
            }
            // BL
            else if (inRange(rotate, 300, 0))
            {
                // The (300, 0) range wraps, so it covers [300, 360).
                dirName = "BL";
                rotateRange = new Vector2(300, 0);
            }

            return dirName;
        }

        /// <summary>
        /// Same lookup and fallback as the directional GeneralAnimName overload, but the folder is
        /// the numeric skill id and level. For example, skill 3 at level 2 casting at rotate 130
        /// tries "3_2/Cast_FR" and then "3_2/Cast_S". Only the four SkillDirected values map to a
        /// type name; any other value leaves it empty.
        /// </summary>
        private static string SkillAnimName(ref bool flip, ref Vector2 rotateRange, ExposedList<Spine.Animation> Animations, SkillNames skillId, int level, SpineAnimNames animName, float rotate)
        {
            string animTypeName = "";
            switch (animName)
            {
                case SpineAnimNames.Ready_SkillDirected: animTypeName = "Ready"; break;
                case SpineAnimNames.Charge_SkillDirected: animTypeName = "Charge"; break;
                case SpineAnimNames.Cast_SkillDirected: animTypeName = "Cast"; break;
                case SpineAnimNames.Finish_SkillDirected: animTypeName = "Finish"; break;
            }

            string dirName = RotateDirName(ref rotateRange, rotate);
            string an = string.Format("{0}_{1}/{2}_{3}", (int)skillId, level, animTypeName, dirName);
            if (!Animations.Exists((Spine.Animation anim) => { return anim.Name == an; }))
            {
                an = string.Format("{0}_{1}/{2}_S", (int)skillId, level, animTypeName);
                flip = inRange(rotate, 180, 0);
                rotateRange = Vector2.zero;
            }
            else
            {
                flip = false;
            }
            return an;
        }

        /// <summary>
        /// These states skip the redirect table unless the soldier is on a tower or is a tower
        /// part, so otherwise they always take the built-in names below.
        /// </summary>
        private static System.Collections.Generic.List<SoldierAnimState> notRedirectAnimState = new System.Collections.Generic.List<SoldierAnimState>()
        {
            SoldierAnimState.Swim,
            SoldierAnimState.Idle       ,
            SoldierAnimState.Climb,
            SoldierAnimState.Invisible
        };
        /// <summary> 角度为当前朝向与attack的夹角， 0-360</summary>
        public static bool GetAnimName(ref string animName, out Vector2 rotateRange, ExposedList<Spine.Animation> Animations, SpineAnimNameRedirect[] redirectsm,
            SoldierBase soldier, SoldierAnimState state, float rotate, SkillNames skillId, int level)
        {
            // Returns the flip flag and writes the chosen name to animName and its valid angle
            // range to rotateRange. A matching redirect entry wins. Otherwise animName starts as
            // the standing clip and the switch overrides it per state, so a state with no case
            // ends up with "General/Stand_S", no flip and a zero range.
            var soldierID = soldier.Config.SoldierType;
            rotateRange = new Vector2(0, 0);
            bool flip = false;

            // The table is searched for any state outside notRedirectAnimState, and for those four
            // states too when the soldier is on a tower or is a tower part.
            if (!notRedirectAnimState.Contains(state) || soldier.IsOnTower || soldier.IsTowerPart)
            {
                SpineAnimNameRedirect goal = null;
                if (state == SoldierAnimState.DirectedSkill_Ready
                    || state == SoldierAnimState.DirectedSkill_Charge
                    || state == SoldierAnimState.DirectedSkill_Cast
                    || state == SoldierAnimState.DirectedSkill_Finish)
                {
                    // Array.Find returns the first match in array order, so earlier entries take
                    // precedence when ranges overlap. Directed-skill states must also match skill
                    // id and level.
                    goal = System.Array.Find<SpineAnimNameRedirect>(
                    redirectsm, (SpineAnimNameRedirect ar) =>
                    {
                        return ar.SoldierID == soldierID && state == ar.SoldierAnimState && ar.SkillId == (int)skillId && ar.SkillLevel == level && (inRange(rotate, ar.Rotate.x, ar.Rotate.y));
                    });
                }
                else
                {
                    goal = System.Array.Find<SpineAnimNameRedirect>(
                    redirectsm, (SpineAnimNameRedirect ar) =>
                    {
                        // Other states match on soldier type, state and angle range only.
                        return ar.SoldierID == soldierID && state == ar.SoldierAnimState && (inRange(rotate, ar.Rotate.x, ar.Rotate.y));
                    });
                }
                

                if (goal != null)
                {
                    // A redirect supplies name, range and flip together, and its name is not
                    // checked against Animations here.
                    animName = goal.AnimName;
                    rotateRange = goal.Rotate;
                    return goal.Flip;
                }
            }
            // Four sector borders for movement clips: back [320, 40) wrapping through 0, side [40,
            // 140), front [140, 220), and a second side [220, 320) that is mirrored.
            float spline1 = 40, spline2 = 140, spline3 = 220, spline4 = 320;

            // Default for any state with no case below, and for cases that leave the name alone,
            // as Idle does.
            animName = GeneralAnimName(SpineAnimNames.Stand_S);
            switch (state)
            {
                // Single-clip states use a zero range, which InRange treats as matching any angle,
                // and they mirror on the left half [180, 360).
                case SoldierAnimState.Create: animName = GeneralAnimName(SpineAnimNames.Arise_S); rotateRange = new Vector2(0, 0); flip = inRange(rotate, 180, 0); break;
                case SoldierAnimState.Farewell: animName = GeneralAnimName(SpineAnimNames.Farewell_S); rotateRange = new Vector2(0, 0); flip = inRange(rotate, 180, 0); break;
                case SoldierAnimState.Fly:
                    // Example: rotate 10 fails [140, 220) and matches the wrapping [320, 40),
                    // giving Flight_B; rotate 250 falls through to the last branch, giving
                    // Flight_S with range (220, 320).
                    if (inRange(rotate, spline2, spline3))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Flight_F);
                        rotateRange = new Vector2(spline2, spline3);
                    }
                    else if (inRange(rotate, spline4, spline1))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Flight_B);
                        rotateRange = new Vector2(spline4, spline1);
                    }
                    else if (inRange(rotate, spline1, spline2))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Flight_S);
                        rotateRange = new Vector2(spline1, spline2);
                    }
                    else
                    {
                        animName = GeneralAnimName(SpineAnimNames.Flight_S);
                        rotateRange = new Vector2(spline3, spline4);
                    }

                   
                    // Flip is decided apart from the branch, and only the [220, 320) side sector
                    // is mirrored: rotate 250 plays Flight_S flipped, while rotate 90 plays it as
                    // is.
                    flip = inRange(rotate, spline3, spline4);
                    break;
                // Same four-sector selection as Fly, using the Walk clips.
                case SoldierAnimState.Walk:

                    if (inRange(rotate, spline2, spline3))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Walk_F);
                        rotateRange = new Vector2(spline2, spline3);
                    }
                    else if (inRange(rotate, spline4, spline1))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Walk_B);
                        rotateRange = new Vector2(spline4, spline1);
                    }
                    else if (inRange(rotate, spline1, spline2))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Walk_S);
                        rotateRange = new Vector2(spline1, spline2);
                    }
                    else
                    {
                        animName = GeneralAnimName(SpineAnimNames.Walk_S);
                        rotateRange = new Vector2(spline3, spline4);
                    }

                   
                    flip = inRange(rotate, spline3, spline4);
                    break;
                // Invisible is in notRedirectAnimState, so unless the soldier is on or part of a
                // tower it always reaches this branch.
                case SoldierAnimState.Invisible:

                    if (inRange(rotate, spline2, spline3))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Invisible_F);
                        rotateRange = new Vector2(spline2, spline3);
                    }
                    else if (inRange(rotate, spline4, spline1))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Invisible_B);
                        rotateRange = new Vector2(spline4, spline1);
                    }
                    else if (inRange(rotate, spline1, spline2))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Invisible_S);
                        rotateRange = new Vector2(spline1, spline2);
                    }
                    else
                    {
                        animName = GeneralAnimName(SpineAnimNames.Invisible_S);
                        rotateRange = new Vector2(spline3, spline4);
                    }


                    flip = inRange(rotate, spline3, spline4);
                    break;
                // Swim likewise bypasses redirects for soldiers not on a tower.
                case SoldierAnimState.Swim:

                    if (inRange(rotate, spline2, spline3))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Swim_F);
                        rotateRange = new Vector2(spline2, spline3);
                    }
                    else if (inRange(rotate, spline4, spline1))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Swim_B);
                        rotateRange = new Vector2(spline4, spline1);
                    }
                    else if (inRange(rotate, spline1, spline2))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Swim_S);
                        rotateRange = new Vector2(spline1, spline2);
                    }
                    else
                    {
                        animName = GeneralAnimName(SpineAnimNames.Swim_S);
                        rotateRange = new Vector2(spline3, spline4);
                    }

                    
                    flip = inRange(rotate, spline3, spline4);
                    break;
                // At exactly 40, 140, 220 or 320 the half-open ranges put the angle in the sector
                // that starts there; for example 140 counts as front.
                case SoldierAnimState.Run:
                    if (inRange(rotate, spline2, spline3))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Run_F);
                        rotateRange = new Vector2(spline2, spline3);
                    }
                    else if (inRange(rotate, spline4, spline1))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Run_B);
                        rotateRange = new Vector2(spline4, spline1);
                    }
                    else if (inRange(rotate, spline1, spline2))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Run_S);
                        rotateRange = new Vector2(spline1, spline2);
                    }
                    else
                    {
                        animName = GeneralAnimName(SpineAnimNames.Run_S);
                        rotateRange = new Vector2(spline3, spline4);
                    }

                   
                    flip = inRange(rotate, spline3, spline4);
                    break;
                case SoldierAnimState.AttackMelee:
                    // Integer Random.Range excludes its upper bound, so rad is 1 or 2 and each
                    // melee variant has an equal chance. Both variants use the six-direction
                    // lookup with its side-clip fallback.
                    int rad = UnityEngine.Random.Range(1, 3);
                    if (rad == 1)
                    {
                        animName = GeneralAnimName(ref flip, ref rotateRange, Animations, SpineAnimNames.AttackMelee1, rotate);
                        
                    }
                    else if (rad == 2)
                    {
                        animName = GeneralAnimName(ref flip, ref rotateRange, Animations, SpineAnimNames.AttackMelee2, rotate);
                        
                    }
                    break;
                case SoldierAnimState.AttackThrow:
                    // Same even pick between the two throw variants.
                    int xr = UnityEngine.Random.Range(1, 3);

                    if (xr == 1)
                    {
                        animName = GeneralAnimName(ref flip, ref rotateRange, Animations, SpineAnimNames.AttackThrow1, rotate);
                        
                    }
                    else if (xr == 2)
                    {
                        animName = GeneralAnimName(ref flip, ref rotateRange, Animations, SpineAnimNames.AttackThrow2, rotate);
                        
                    }
                    break;

                // Idle keeps the default standing name and a zero range, and only decides the
                // mirroring.
                case SoldierAnimState.Idle:
                    flip = inRange(rotate, 180, 0);
                    break;
                case SoldierAnimState.IdleRemote:
                    animName = GeneralAnimName(SpineAnimNames.StandRemote_S);
                    rotateRange = new Vector2(0, 0);
                    flip = inRange(rotate, 180, 0);
                    break;
                case SoldierAnimState.Idle_1:
                    animName = GeneralAnimName(SpineAnimNames.Stand1_S);
                    rotateRange = new Vector2(0, 0);
                    flip = inRange(rotate, 180, 0);
                    break;
                case SoldierAnimState.Idle_2:
                    animName = GeneralAnimName(SpineAnimNames.Stand2_S);
                    rotateRange = new Vector2(0, 0);
                    flip = inRange(rotate, 180, 0);
                    break;
                case SoldierAnimState.Restrain:
                    
                    // Restrain plays the same standing clip as Idle.
                    animName = GeneralAnimName(SpineAnimNames.Stand_S);
                    flip = inRange(rotate, 180, 0);
                    rotateRange = new Vector2(0, 0);
                    break;
                case SoldierAnimState.Death:
                    animName = GeneralAnimName(SpineAnimNames.Death_S);
                    flip = inRange(rotate, 180, 0);
                    rotateRange = new Vector2(0, 0);
                    break;
                case SoldierAnimState.SkillDeath:
                    animName = GeneralAnimName(SpineAnimNames.SkillDeath_S);
                    flip = inRange(rotate, 180, 0);
                    rotateRange = new Vector2(0, 0);
                    break;
                case SoldierAnimState.Deadbody:
                    animName = GeneralAnimName(SpineAnimNames.DeadBody_S);
                    flip = inRange(rotate, 180, 0);
                    rotateRange = new Vector2(0, 0);
                    break;
                case SoldierAnimState.Revive:
                    // This literal equals the name GeneralAnimName(SpineAnimNames.Arise_S) builds,
                    // so Revive and Create play the same clip.
                    animName = "General/Arise_S";
                    flip = inRange(rotate, 180, 0);
                    rotateRange = new Vector2(0, 0);
                    break;

                // Directed-skill states reach this point only when no redirect entry matched the
                // skill id, level and angle.
                case SoldierAnimState.DirectedSkill_Ready:
                    animName = SkillAnimName(ref flip, ref rotateRange, Animations, skillId, level, SpineAnimNames.Ready_SkillDirected, rotate);
                    
                    break;
                case SoldierAnimState.DirectedSkill_Charge:
                    animName = SkillAnimName(ref flip, ref rotateRange, Animations, skillId, level, SpineAnimNames.Charge_SkillDirected, rotate);
                   
                    break;
                case SoldierAnimState.DirectedSkill_Cast:
                    animName = SkillAnimName(ref flip, ref rotateRange, Animations, skillId, level, SpineAnimNames.Cast_SkillDirected, rotate);
                   
                    break;
                case SoldierAnimState.DirectedSkill_Finish:
                    animName = SkillAnimName(ref flip, ref rotateRange, Animations, skillId, level, SpineAnimNames.Finish_SkillDirected, rotate);
                    
                    break;

                // Climb is also in notRedirectAnimState, so a soldier not on a tower always uses
                // these four sectors.
                case SoldierAnimState.Climb:
                    if (inRange(rotate, spline2, spline3))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Climb_F);
                        rotateRange = new Vector2(spline2, spline3);
                    }
                    else if (inRange(rotate, spline4, spline1))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Climb_B);
                        rotateRange = new Vector2(spline4, spline1);
                    }
                    else if (inRange(rotate, spline1, spline2))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Climb_S);
                        rotateRange = new Vector2(spline1, spline2);
                    }
                    else
                    {
                        animName = GeneralAnimName(SpineAnimNames.Climb_S);
                        rotateRange = new Vector2(spline3, spline4);
                    }

                   
                    flip = inRange(rotate, spline3, spline4);   
                    
                    break;

                // Transition clips between movement modes use the same four-sector split, so the
                // angle picks the F, B or S variant just as it does for walking.
                case SoldierAnimState.Swim2Walk:

                    if (inRange(rotate, spline2, spline3))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Swim2Walk_F);
                        rotateRange = new Vector2(spline2, spline3);
                    }
                    else if (inRange(rotate, spline4, spline1))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Swim2Walk_B);
                        rotateRange = new Vector2(spline4, spline1);
                    }
                    else if (inRange(rotate, spline1, spline2))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Swim2Walk_S);
                        rotateRange = new Vector2(spline1, spline2);
                    }
                    else
                    {
                        animName = GeneralAnimName(SpineAnimNames.Swim2Walk_S);
                        rotateRange = new Vector2(spline3, spline4);
                    }

                   
                    flip = inRange(rotate, spline3, spline4);
                  
                    break;

               

                case SoldierAnimState.Walk2Swim:
                    if (inRange(rotate, spline2, spline3))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Walk2Swim_F);
                        rotateRange = new Vector2(spline2, spline3);
                    }
                    else if (inRange(rotate, spline4, spline1))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Walk2Swim_B);
                        rotateRange = new Vector2(spline4, spline1);
                    }
                    else if (inRange(rotate, spline1, spline2))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Walk2Swim_S);
                        rotateRange = new Vector2(spline1, spline2);
                    }
                    else
                    {
                        animName = GeneralAnimName(SpineAnimNames.Walk2Swim_S);
                        rotateRange = new Vector2(spline3, spline4);
                    }

                   
                    flip = inRange(rotate, spline3, spline4);
                   
                    break;

                case SoldierAnimState.Climb2Walk:

                    if (inRange(rotate, spline2, spline3))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Climb2Walk_F);
                        rotateRange = new Vector2(spline2, spline3);
                    }
                    else if (inRange(rotate, spline4, spline1))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Climb2Walk_B);
                        rotateRange = new Vector2(spline4, spline1);
                    }
                    else if (inRange(rotate, spline1, spline2))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Climb2Walk_S);
                        rotateRange = new Vector2(spline1, spline2);
                    }
                    else
                    {
                        animName = GeneralAnimName(SpineAnimNames.Climb2Walk_S);
                        rotateRange = new Vector2(spline3, spline4);
                    }

                   
                    flip = inRange(rotate, spline3, spline4);
                    
                    break;

                case SoldierAnimState.Walk2Climb:

                    if (inRange(rotate, spline2, spline3))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Walk2Climb_F);
                        rotateRange = new Vector2(spline2, spline3);
                    }
                    else if (inRange(rotate, spline4, spline1))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Walk2Climb_B);
                        rotateRange = new Vector2(spline4, spline1);
                    }
                    else if (inRange(rotate, spline1, spline2))
                    {
                        animName = GeneralAnimName(SpineAnimNames.Walk2Climb_S);
                        rotateRange = new Vector2(spline1, spline2);
                    }
                    else
                    {
                        animName = GeneralAnimName(SpineAnimNames.Walk2Climb_S);
                        rotateRange = new Vector2(spline3, spline4);
                    }

                   
                    flip = inRange(rotate, spline3, spline4);
                    
                    break;
                case SoldierAnimState.Death_Water:
                    // Death_Water is a single clip mirrored on the left half, like Death.
                    animName = GeneralAnimName(SpineAnimNames.Death_Water_S);
                    flip = inRange(rotate, 180, 0);
                    rotateRange = new Vector2(0, 0);
                    break;

                case SoldierAnimState.Appear:
                    animName = GeneralAnimName(SpineAnimNames.Appear_S);
                    rotateRange = new Vector2(0, 0);
                    flip = inRange(rotate, 180, 0);
                    break;
            }

            // Only the flip is returned; the name and range leave through the ref and out
            // parameters.
            return flip;
        }

        /// <summary>
        /// Half-open test of rotate in [min, max). When min ≥ max the range wraps through 0, so
        /// (300, 0) means [300, 360) and (320, 40) means [320, 360) ∪ [0, 40). When min equals max,
        /// as in a zero range, every rotate in [0, 360) passes.
        /// </summary>
        private static bool inRange(float rotate, float min, float max)
        {
            if (min < max)
            {
                return rotate >= min && rotate < max;
            }
            else
            {

                return
                    (rotate >= min && rotate < 360)
                    || (rotate >= 0 && rotate < max);
            }
        }

        /// <summary>
        /// Public twin of inRange that takes the range as a Vector2, so an angle can be tested
        /// against a rotateRange handed out by GetAnimName. A (0, 0) range accepts any angle in [0,
        /// 360).
        /// </summary>
        public static bool InRange(float rotate, UnityEngine.Vector2 range)
        {
            var min = range.x;
            var max = range.y;
            if (min < max)
            {
                return rotate >= min && rotate < max;
            }
            else
            {
                return
                    (rotate >= min && rotate < 360)
                    || (rotate >= 0 && rotate < max);
            }
        }
        
        /// <summary>
        /// Converts a direction to degrees clockwise from up, using the same halves as DirectionID;
        /// for example (0, -1) gives 180 and (-1, 0) gives 270. The z component takes part in
        /// normalization and in Vector3.Angle.
        /// </summary>
        public static float V2R(Vector3 dir)
        {
            dir = dir.normalized;
            float ang = 0;
            if (dir.x >= 0)
            {
                ang = Vector3.Angle(Vector3.up, dir);
            }
            else
            {
                ang = 360 - Vector3.Angle(Vector3.up, dir);
            }

            // Maps a result of exactly 360 to 0, so the value stays in [0, 360).
            return ang % 360;
        }
    }
}

/*
 * Plays Spine clips on a SkeletonGraphic for a soldier, a bullet or a bare world. Init wires up
 * the world, offset, size, raycast flag, shadow and frame-event handler. Play then resolves a clip
 * name from state, facing, skill and level through SpineAnimUtil and passes it to the string
 * overload, which sets the Spine track and records start, end and flip. While the game is not
 * paused, Update raises OnPlayEnd once the end time passes and runs the queued callbacks against
 * world time. Frame events are parsed into SpineAnimFrameEventName and forwarded together with the
 * current skill id.
 */
using EVLARO;
using EVLARO.Core;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using EVLARO.Play;
using Spine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Worlds.Battle;
using Worlds.Battle.Bullet;
using Debug = UnityEngine.Debug;

namespace EVLARO.Core.SpineAnimationCtrl
{
    /// <summary>
    /// 统一管理兵种动画播放
    /// 仅可使用 Graphic 挂载使用
    /// </summary>
    public class SpineAnimator : MonoBehaviour, IPointerClickHandler
    {
        public SkeletonGraphic Graphic;

        public SpineAnimatorController Controller;

        /// <summary>
        /// Fraction of the current clip that has elapsed in world time. For example, start 10, end
        /// 12 and WorldTime 11 give 0.5. Values above 1 mean the end time has passed.
        /// </summary>
        public float CurrentRatio => (_world.WorldTime - CurrentAnimStartTime) / (CurrentAnimEndTime - CurrentAnimStartTime);

        /// <summary>
        /// Every timing value here is measured against this world's WorldTime, and Update and
        /// onPlayEnd do nothing while it is null.
        /// </summary>
        public BattleWorld _world { get; set; }

        public SpineAnimNode CurrentAnimNode;

        SoldierBase _originSoldier { get; set; }

        public SoldierBase OriginSoldier
        {
            get{ return _originSoldier; }
        }
        /// <summary>
        /// Set from the soldier or bullet config in Init and read only by the missing-animation
        /// error log.
        /// </summary>
        public string OriginSoldierType { get; private set; }

        public SkillNames CurrentSkillId;

        public SoldierAnimState CurrentAnimState;

        /// <summary>
        /// Raised from spineEvent with the parsed event name and the skill id recorded by the last
        /// state-based play that started a track. Stop clears it.
        /// </summary>
        public Action<SpineAnimFrameEventName, SkillNames> OnFrameEvent;
        /// <summary>
        /// Raised through onPlayEnd on every Update where CurrentAnimEndTime is not later than
        /// WorldTime. Handlers therefore keep running each frame until a new clip moves the end
        /// time forward. Stop clears it.
        /// </summary>
        public Action<SoldierAnimState> OnPlayEnd;

        /// <summary>
        /// Set by the pause and unpause messages. While it is true, Update skips both the end check
        /// and callback dispatch.
        /// </summary>
        private bool _gamePause;

        /// <summary>
        /// Redirect table taken from the world's SpineAnimPart in Init and handed to
        /// SpineAnimUtil.GetAnimName on every name lookup.
        /// </summary>
        private SpineAnimNameRedirect[] _animNameRedirects;

        /// <summary>
        /// World time when the current clip counts as finished: the time of the play call plus the
        /// clip duration after any speed-up.
        /// </summary>
        public float CurrentAnimEndTime;
        public float CurrentAnimStartTime;
        public float CurrentAnimTime;

        [SerializeField]
        private float _originRotate;
        /// <summary>
        /// Reading this property refreshes the serialized _originRotate from the soldier when one
        /// is bound, so the field keeps the last facing seen. The early-out checks in both
        /// PlayAnimator overloads read the field, not this property.
        /// </summary>
        private float OriginRotate
        {
            get
            {
                if (_originSoldier != null)
                {
                    _originRotate = _originSoldier.Rotate;
                }
                return _originRotate;
            }
        }
        
        /// <summary>
        /// 当前播放动画是否翻转
        /// </summary>
        public bool CurrentAnimFlip;
       
        /// <summary>
        /// 旋转范围
        /// </summary>
        public Vector2 CurrentRotateRange;

        /// <summary>
        /// 当前播放的动画名称
        /// </summary>
        public string CurrentAnimName;

        public SpineAnimBound SpineAnimBound;

        /// <summary>
        /// Subscribes to the pause messages only when the current world is a BattleWorld. In any
        /// other scene, the graphic never reacts to pause.
        /// </summary>
        private void Awake()
        {
            // 如果不在此场景 不添加事件
            var world = EVLARO.Play.WorldBase.Current as BattleWorld;
            if (world == null)
            {
                return;
            }

            // 添加暂停游戏监听
            world.Messenger.Add(BattleWorldMsgID.GamePause, onGamePause);
            world.Messenger.Add(BattleWorldMsgID.GameUnpause, onGameUnPause);
        }

        private void OnDestroy()
        {
            if (_world == null)
            {
                return;
            }

            // 移除暂停游戏监听
            _world.Messenger.Remove(BattleWorldMsgID.GamePause, onGamePause);
            _world.Messenger.Remove(BattleWorldMsgID.GameUnpause, onGameUnPause);
        }

        /// <summary>
        /// Binds the animator to a soldier. Raycasts are enabled when the first BaseHP entry is
        /// positive, and shadow visibility follows TerrainTypeHelper.Everything for the move area.
        /// With playIdleAnima set, the idle clip starts looping at once.
        /// </summary>
        public void Init(SoldierBase origin, bool playIdleAnima)
        {
            _originSoldier = origin;
            _world =  origin.World; 
            OriginSoldierType = origin.Config.SoldierType;
            
            Init(_originSoldier.Config.GraphicOffset
                , _originSoldier.Config.GraphicSize
                , origin.Config.BaseHP[0] > 0
                , TerrainTypeHelper.Everything(origin.Config.MoveArea));

            if (playIdleAnima)
            {
                Play(SoldierAnimState.Idle, null, true);
            }
        }

        /// <summary>
        /// Takes offset, size, raycast flag and shadow flag from BulletSpineData and binds no
        /// soldier. A null bullet leaves the animator untouched.
        /// </summary>
        public void Init(BulletSpine bullet)
        {
            if (bullet == null)
            {
                return;
            }
            _world = bullet._world;

            var bulletConfig = bullet.BulletSpineData;
            OriginSoldierType = bulletConfig.SoldierType;
            
            Init(bulletConfig.GraphicOffset
                , bulletConfig.sizeDelta
                , bulletConfig.raycastTarget
                , bulletConfig.ShowShadow);
        }
        
        /// <summary>
        /// World-only setup: zero offset, unit size, no raycasts and no shadow.
        /// </summary>
        public void Init(BattleWorld world)
        {
            _world = world;
            Init(Vector2.zero, Vector2.one, false, false);
        }
        
        /// <summary>
        /// Order matters here. The redirect table needs _world, and the event hook and raycast flag
        /// need the graphic initialized first. If initialization yields no AnimationState, sizing,
        /// shadow and bound setup are all skipped.
        /// </summary>
        private void Init(Vector3 offset, Vector2 sizeDelta, bool raycastTarget, bool showShadow)
        {
            _animNameRedirects = _world.Part<SpineAnimPart>().AnimNameRedirects;
            
            transform.localPosition = offset;
            Graphic.Initialize(true);
            if (Graphic.AnimationState == null)
            {
                Debug.LogError($"[Init]" + _originSoldier.Config.SoldierType + ", 动画文件错误");
                return;
            }

            // Removing the handler before adding it keeps a repeated Init from subscribing
            // spineEvent twice to the same AnimationState.
            Graphic.AnimationState.Event -= spineEvent;
            Graphic.AnimationState.Event += spineEvent;
            Graphic.raycastTarget = raycastTarget;
            
            transform.AsRT().sizeDelta = sizeDelta;

            var shadow = Graphic.transform.Find("shadow");
            if (shadow != null)
            {
                // Moves the shadow by the opposite of the offset applied to this transform.
                shadow.localPosition = offset * -1;
                shadow.gameObject.SetActive(showShadow);
            }

            InitAnimBound();
        }

        private void OnInterrupt(TrackEntry trackEntry)
        {
            Debug.Log("动画中断 " + trackEntry.Animation.Name);
        }

        private void OnStart(TrackEntry trackEntry)
        {
            Debug.Log("动画开始 " + trackEntry.Animation.Name);
        }

        /// <summary>
        /// Because this is async void, Init returns before the bound exists whenever the prefab has
        /// to be loaded. Soldiers on a tower skip the whole step.
        /// </summary>
        private async void InitAnimBound()
        {
            //英雄不创建绑定区域
            if (_originSoldier != null && _originSoldier.IsOnTower)
            {
                return;
            }

            // The bound prefab is instantiated once, beside this object under the same parent.
            // Later calls reuse it and only rerun SpineAnimBound.Init.
            if (SpineAnimBound == null)
            {
                var boundPre = await _world.Part<DataManager>().GetPrefab(PrefabType.Bound, "");
                if (boundPre != null)
                {
                    var obj = Instantiate(boundPre, transform.parent);
                    obj.name = "Bound";
                    obj.transform.localPosition = Vector3.zero;
                    SpineAnimBound = obj.GetComponent<SpineAnimBound>();
                }
            }

            SpineAnimBound.Init(this);
        }

        private void spineEvent(TrackEntry trackEntry, Spine.Event e)
        {
            var eventName = SpineAnimFrameEventName.None; 
            try
            {
                // Enum.Parse throws for any name not in the enum. Such names are logged and still
                // forwarded as None, so handlers must accept None.
                eventName = (SpineAnimFrameEventName)Enum.Parse(typeof(SpineAnimFrameEventName), e.ToString());
            }
            catch (Exception)
            {
                Debug.LogWarning($"未注册的Spine帧事件 {e}");
            }
            
            OnFrameEvent?.Invoke(eventName, CurrentSkillId);
        }

        private void onGameUnPause(object obj)
        {
            _gamePause = false;
            Graphic.timeScale = 1f;
        }

        /// <summary>
        /// A time scale of 0 stops the Spine graphic from advancing. Together with _gamePause, this
        /// halts both clip playback and callback timing.
        /// </summary>
        private void onGamePause(object obj)
        {
            this._gamePause = true;
            Graphic.timeScale = 0f;
        }
        
        /// <summary>
        /// 播放动作
        /// </summary>
        /// <param name="animState"></param>
        public Spine.TrackEntry Play(SoldierAnimState animState)
        {
            return Play(animState, null, false);
        }
        
        /// <summary>
        /// 播放有回调的动作
        /// </summary>
        /// <param name="animState"></param>
        /// <param name="ac"></param>
        /// <param name="loop"></param>
        public Spine.TrackEntry Play(SoldierAnimState animState, Action ac = null, bool loop = false)
        {
            return Play(animState, SkillNames.None, 1, ac, loop);
        }

        /// <summary>
        /// Runs the null-graphic check, the dead-soldier check and hero walk sounds, then delegates
        /// to PlayAnimator with the facing read through OriginRotate. A null return means nothing
        /// new started: the graphic is missing, the state is barred for a dead soldier, the same
        /// clip is still running, or the animation does not exist.
        /// </summary>
        public Spine.TrackEntry Play(SoldierAnimState animState, SkillNames skillId = SkillNames.None, int level = 1, Action ac = null, bool loop = false, float maxAnimTime = 0)
        {
            if (Graphic == null)
            {
                Debug.Log($"[SpineAnim]Graphic == null, {OriginSoldier.transform.name}");    
                return null;
            }
            // Once the soldier is dead, only death, skill death, dead body, farewell, revive and
            // water death may play. Any other state returns null.
            if (_originSoldier.IsDeath && animState != SoldierAnimState.Death && animState != SoldierAnimState.SkillDeath && animState != SoldierAnimState.Deadbody && animState != SoldierAnimState.Farewell && animState != SoldierAnimState.Revive && animState != SoldierAnimState.Death_Water)
            {
                Debug.Log($"[SpineAnim]死亡阶段  不允许播放死亡及消失以外的动画, index:{_originSoldier.SoldierIndex}");    
                return null;
            }
            
            //英雄移动循环音效
            if (GlobalConfig.HeroConfigs.ContainsKey(_originSoldier.Config.SoldierType))
            {
                if (animState == SoldierAnimState.Walk)
                {
                    if (_originSoldier.Config.SoldierType == "龙门客栈老板娘金镶玉")
                    {
                        AudioManagerSource.I.PlayLoopSound("SFX_War_30");
                    }
                    else if (_originSoldier.Config.SoldierType == "黎朝使者万朔")
                    {
                        AudioManagerSource.I.PlayLoopSound("SFX_War_27");
                    }
                    else if (_originSoldier.Config.SoldierType == "通乾宝局发财")
                    {
                        AudioManagerSource.I.PlayLoopSound("SFX_War_27");
                    }
                }
                else
                {
                    AudioManagerSource.I.StopLoopSound();
                }

                if (_originSoldier.IsDeath || animState == SoldierAnimState.Idle || animState == SoldierAnimState.Idle_1 ||
                    animState == SoldierAnimState.Idle_2 || animState == SoldierAnimState.IdleRemote)
                {
                    AudioManagerSource.I.StopLoopSound();
                }
            }
            
            return PlayAnimator(animState, skillId, level, OriginRotate, ac, loop, maxAnimTime);
        }

        /// <summary>
        /// Resolves the clip name, the mirror flag and the valid facing range for the state. State,
        /// skill and range are recorded only when a track actually started.
        /// </summary>
        public TrackEntry PlayAnimator(SoldierAnimState animState, SkillNames skillId = SkillNames.None, int level = 1, float roate = 0,Action ac = null, bool loop = false, float maxAnimTime = 0)
        {
            if (Graphic.AnimationState == null)
            {
                Debug.LogError($"[PlayAnimator]" + _originSoldier.Config.SoldierType + "动画文件错误");
                return null;
            }
            
            // 动画类型和方向匹配, 不切换动画
            if (CurrentAnimState == animState && _world.WorldTime < CurrentAnimEndTime && SpineAnimUtil.InRange(_originRotate, CurrentRotateRange))
            {
                return null;
            }

            var animName = "";
            Vector2 animRotateRange;
            var fix = SpineAnimUtil.GetAnimName(ref animName, out animRotateRange, Graphic.AnimationState.Data.SkeletonData.Animations, _animNameRedirects, _originSoldier, animState, roate, skillId, level);
            // The start time resets when the state changes or a finished one-shot clip plays again.
            // A facing change within the same state keeps the elapsed time, so the new clip
            // continues from the same point.
            if (CurrentAnimState != animState || (!loop && _world.WorldTime >= CurrentAnimEndTime))
            {
                CurrentAnimStartTime = _world.WorldTime;
            }
            // A clip name that does not exist is logged together with the resolved inputs and
            // returns null without touching the current state.
            if (Graphic.AnimationState.Data.SkeletonData.Animations.Exists((anim) => anim.Name == animName) == false)
            {
                Debug.LogError($"[Play]{this.name}, _originSoldierType:{OriginSoldierType}, 所用资源 {this.Graphic.skeletonDataAsset.name} 缺少动画 {animName}, animState:{animState}, skillId:{skillId}, fix:{fix}");
                return null;
            }
            
            var track = PlayAnimator(animName, ac, loop, fix, maxAnimTime);
            if (track == null)
            {
                return null;
            }
            CurrentRotateRange = animRotateRange;
            CurrentSkillId = skillId;
            CurrentAnimState = animState;
            return track;
        }
        
        /// <summary>
        /// Low-level play on track 0. It refuses a repeat of the running clip, and refuses
        /// everything while the appear clip is still running. Otherwise it sets the track, applies
        /// any speed-up, seeks to the elapsed time and records timing, flip and name before queuing
        /// ac.
        /// </summary>
        public TrackEntry PlayAnimator(string animName, Action ac = null, bool loop = false, bool fix = false, float maxAnimTime = 0)
        {
            if (CurrentAnimName == animName && _world.WorldTime < CurrentAnimEndTime && SpineAnimUtil.InRange(_originRotate, CurrentRotateRange))
            {
                Debug.Log($"[SpineAnim]当前播放的是此动画");    
                return null;
            }
            if (CurrentAnimName == "General/Appear_S" && _world.WorldTime < CurrentAnimEndTime)
            {
                return null;
            }
            
            var startTime = _world.WorldTime;
            var track = Graphic.AnimationState.SetAnimation(0, animName, loop);
            track.MixBlend = MixBlend.First;
            var trackAnimDuration = track.Animation.Duration;
            // maxAnimTime only ever speeds a clip up. A 2 s clip with a 1 s cap gets TimeScale 2
            // and a recorded duration of 1 s. Clips already shorter than the cap keep normal
            // speed.
            if (maxAnimTime > 0)
            {
                if (track.Animation.Duration > maxAnimTime)
                {
                    track.TimeScale = (track.Animation.Duration / maxAnimTime);
                    trackAnimDuration /= track.TimeScale;
                }
            }
            // A new state sets the start time to now, so st is 0 and the clip plays from its
            // beginning. A negative st clamps to 0. The end time is still now plus the full
            // duration, even when the track was seeked forward.
            var st = _world.WorldTime - CurrentAnimStartTime;
            track.TrackTime = (st < 0) ? 0 : st;
            this.CurrentAnimTime = trackAnimDuration;
            this.CurrentAnimEndTime = _world.WorldTime + CurrentAnimTime;
            // Mirroring negates the skeleton's X scale. CurrentAnimFlip records it for the bone
            // position helpers.
            Graphic.Skeleton.ScaleX = fix ? -1 : 1;
            this.CurrentAnimFlip = fix;
            this.CurrentAnimName = animName;
            // The callback's timer starts at this call and lasts the scaled duration. ActionUpdate
            // fires it once that much world time has passed, even if another clip has replaced
            // this one, unless Stop clears it first.
            if (ac != null)
            {
                ActionDic.Add(new SpineAnimatorAction()
                {
                    Duration = trackAnimDuration,
                    StartAt = startTime,
                    Callback = ac
                });
            }
            return track;
        }

        /// <summary>
        /// 播放出场动画（出屏动画）
        /// </summary>
        /// <param name="animState"></param>
        /// <returns></returns>
        public TrackEntry PlayAriseAnima(SoldierAnimState animState, Action ac = null)
        {
            // Plays an arise clip once and then returns to idle through onAnimEnd. If the resolved
            // clip is missing, it plays idle with ac attached instead. It skips the same-state
            // check and records the state even when the track call returns null.
            var animName = "";
            Vector2 animRotateRange;
            var fix = SpineAnimUtil.GetAnimName(ref animName, out animRotateRange, Graphic.AnimationState.Data.SkeletonData.Animations, _animNameRedirects,_originSoldier, animState, OriginRotate, SkillNames.None, 1);
            
            if (CurrentAnimState != animState)
            {
                CurrentAnimStartTime = _world.WorldTime;
            }

            if (Graphic.AnimationState.Data.SkeletonData.Animations.Exists((anim) => anim.Name == animName) == false)
            {
                this.Play(SoldierAnimState.Idle, ac);
                return null;
            }

            // Chaining onAnimEnd after ac means the caller's callback runs first and idle starts
            // next, both from one queued action.
            ac += onAnimEnd;

            var track = PlayAnimator(animName, ac, loop: false, fix, 0);
            CurrentRotateRange = animRotateRange;
            CurrentSkillId = SkillNames.None;
            CurrentAnimState = animState;
            return track;
        }
        private void onAnimEnd()
        {
            this.Play(SoldierAnimState.Idle);
        }
        
        // 停止动画控制器的任何活动行为
        public void Stop()
        {
            // Drops pending callbacks and both public event subscriptions. The Spine track keeps
            // playing and spineEvent stays attached.
            ActionDic.Clear();
            OnFrameEvent = null;
            OnPlayEnd = null;
        }

        public int GetBoneNodeNum(string boneName)
        {
            return 3;
        }
        
        // 获取 spine节点世界坐标 存在层级关系
        public Vector3 GetBoneWorldPos(string boneName, ref bool have)
        {
            // Recomputes bone world transforms before sampling. The x offset is negated once for a
            // mirrored clip and again when the soldier's X scale is -1, so both flips together
            // cancel: a bone at x 5 stays at 5.
            if (Graphic.Skeleton == null)
            {
                Debug.LogError($"[GetBoneWorldPos]" + _originSoldier.Config.SoldierType + "动画文件错误");
                return Vector3.zero;
            }
            Graphic.Skeleton.RootBone.UpdateWorldTransform();
            var position = SpineHelper.GetBonePoint(Graphic.Skeleton, boneName, ref have);
            if (CurrentAnimFlip)
            {
                position.x *= -1;
            }

            if (OriginSoldier.transform.localScale.x == -1)
            {
                position.x *= -1;
            }
            return transform.position + position;
        }
        /// <summary>
        /// Same calculation as the ref overload, but it does not report whether the bone was found.
        /// </summary>
        public Vector3 GetBoneWorldPos(string boneName)
        {
            if (Graphic.Skeleton == null)
            {
                Debug.LogError($"[GetBoneWorldPos]" + _originSoldier.Config.SoldierType + "动画文件错误");
                return Vector3.zero;
            }
            Graphic.Skeleton.RootBone.UpdateWorldTransform();
            var position = SpineHelper.GetBonePoint(Graphic.Skeleton, boneName);
            if (CurrentAnimFlip)
            {
                position.x *= -1;
            }

            if (OriginSoldier.transform.localScale.x == -1)
            {
                position.x *= -1;
            }
            return transform.position + position;
        }

        /// <summary>
        /// Clicks are ignored whenever the bound object reports HaveBound.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            //有放置区域的直接不响应点击
            if (SpineAnimBound != null && SpineAnimBound.HaveBound)
            {
                return;
            }
            
            OnClick(eventData);
        }

        public void OnClick(PointerEventData eventData)
        {
            // In Unity's event system, pointer id -2 is the right mouse button, so right clicks do
            // nothing.
            if(eventData.pointerId == -2)
            {
                return;
            }

            // Broadcasts SoldierInfo_ShowSoldier only for a bound soldier that is alive. Bullet
            // and world-only animators never broadcast.
            if (_originSoldier != null && !_originSoldier.IsDeath)
            {
                _world.Messenger.Broadcast(BattleWorldMsgID.SoldierInfo_ShowSoldier, _originSoldier);
            }
        }

        private void onPlayEnd()
        {
            if (_world == null)
            {
                return;
            }
            OnPlayEnd?.Invoke(CurrentAnimState);
        }

        private void Update()
        {
            // 兼容 
            if (_world == null || _gamePause)
            {
                return;
            }

            // AutoChange runs before ActionUpdate. A clip started by an OnPlayEnd handler
            // therefore queues its callback in time for the same frame's dispatch.
            AutoChange();
            ActionUpdate();
        }

        private void OnDestory()
        {
            ActionDic.Clear();
        }

        /// <summary>
        /// Pending completion callbacks. ActionUpdate replaces this list with a new one on every
        /// pass.
        /// </summary>
        private List<SpineAnimatorAction> ActionDic = new List<SpineAnimatorAction>();

        /// <summary>
        /// For example, an entry with StartAt 10 and Duration 2 fires at time 12 and its InvokeTime
        /// becomes 1. It is kept for that pass and dropped on the next, because 1 is not below
        /// MaxInvokeTime 1. Callbacks that queue new actions append to the list being walked, and
        /// the loop's live Count picks those up in the same pass.
        /// </summary>
        private void ActionUpdate()
        {
            var newDic = new List<SpineAnimatorAction>();
            var time = _world.WorldTime;
            for (int i = 0; i < ActionDic.Count; i++)
            {
                var a = ActionDic[i];
                if (a.InvokeTime < a.MaxInvokeTime)
                {
                    if (time - a.StartAt >= a.Duration)
                    {
                        a.Callback?.Invoke();
                        a.InvokeTime ++;
                    }
                    newDic.Add(a);
                }
            }

            ActionDic = newDic;
        }

        private void AutoChange()
        {
            if (_world == null || CurrentAnimEndTime <= _world.WorldTime)
            {
                onPlayEnd();
            }
        }

        /// <summary>
        /// Debug dump: logs each event's name, time and clip duration, then a separator for each
        /// timeline.
        /// </summary>
        private void printEvents(Spine.Animation anim)
        {
            foreach (var timeline in anim.Timelines)
            {
                if (timeline is EventTimeline)
                {
                    foreach (Spine.Event e in (timeline as EventTimeline).Events)
                    {
                        Debug.Log($"{e} {e.Time} {anim.Duration}");
                    }
                }
                Debug.Log($"{timeline}---------");
            }
        }
        
        /// <summary>
        /// Runs printEvents over every animation in the skeleton data.
        /// </summary>
        private void printAllEvents()
        {
            foreach (var anim in Graphic.AnimationState.Data.SkeletonData.Animations)
            {
                printEvents(anim);
                Debug.Log($"---------{anim}---------");
            }
            Debug.LogWarning("---------");
        }

        /// <summary>
        /// Coroutine driven by world time. It waits CorpseTime, then fades alpha linearly to 0 over
        /// SoldierDeadbodyHideTime: a 2 s hide time at 0.5 s in gives alpha 0.75. It then waits
        /// while the corpse is being resurrected, destroys the body and calls ac.
        /// </summary>
        public IEnumerator DestroySpine(Action ac = null)
        {
            if (Graphic == null)
            {
                yield break;
            }
            float delay = _originSoldier.Config.CorpseTime;
            float startTime = _world.WorldTime;
            while (_world.WorldTime - startTime < delay)
            {
                yield return null;
            }
            // 尸体 消失
            var allTime = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.SoldierDeadbodyHideTime].Single;
            var localTime = _world.WorldTime;
            // The fade loop also ends early if the graphic has been destroyed.
            while (Graphic != null && _world.WorldTime - localTime < allTime)    
            {
                var a = Graphic.color;
                a.a = (allTime - (_world.WorldTime - localTime)) / allTime;
                Graphic.color = a;
                yield return null;
            }
            while (_originSoldier != null && _originSoldier.DeathInfo.CorpseState == CorpseState.InResurrection)
            {
                yield return null;
            }
            _originSoldier?.DestroyBody();
            ac?.Invoke();
        }
    }
}

/*
 * Drives a weather badge made of an icon, a text label and a background strip. iconSize holds two
 * local Y positions: x for shown and y for folded. textSize holds two background widths: x for
 * narrow and y for wide. On the first SoldierBuilder_Start message, PlayAnima shrinks the
 * background, hides it, folds the badge up and then sets PlayAnimaEnd. Only after that do hover
 * events reopen and refold the badge and OnChange's timed refold run.
 */
using EVLARO.Core;
using EVLARO.Play;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Worlds.Battle
{
    public class WeatherBuff : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Image icon;
        public Text text;
        public Transform bg;

        [Header("text尺寸区间")]
        public Vector2 textSize;
        [Header("icon尺寸区间")]
        public Vector2 iconSize;

        /// <summary>
        /// False until the intro PlayAnima finishes. DelayAutoFold clears it while it waits and
        /// replays, so hover is ignored during that delay and refold.
        /// </summary>
        bool PlayAnimaEnd = false;
        BattleWorld _world;

        void Start()
        {
            _world = WorldBase.Current as BattleWorld;
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start);
        }

        private void OnDestroy()
        {
            if (_world == null) return;
            _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start);
        }

        /// <summary>
        /// 天气改变时调用
        /// </summary>
        public void OnChange(Weather weather)
        {
            // Resets the badge to the shown position with the wide background before loading the
            // new icon and text.
            SetTransformPos(iconSize.x);
            SetBgSize(textSize.y);
            bg.gameObject.SetActive(true);
            gameObject.SetActive(false);

            AddressablesHelper.SetSpritePath(icon, $"Weather/BuffIcon/{weather.WeatherType}.png");
            text.text = MultiLanguage.ToCL(weather.BuffTextID.ToString());
            gameObject.SetActive(true);

            // Runs only if the intro has already finished. Otherwise the new weather stays shown
            // until the first PlayAnima folds it.
            CoroutineHelper.Start(DelayAutoFold());
        }

        /// <summary>
        /// 等几秒再收起
        /// </summary>
        IEnumerator DelayAutoFold()
        {
            if (!PlayAnimaEnd)
                yield break;
            PlayAnimaEnd = false;
            yield return new WaitForSecondsRealtime(3f);
            yield return PlayAnima();
        }

        /// <summary>
        /// 设置背景宽度
        /// </summary>
        Vector3 SetBgSize(float x)
        {
            var v = bg.AsRT().sizeDelta;
            v.x = x;
            bg.AsRT().sizeDelta = v;
            return v;
        }

        /// <summary>
        /// 设置Y
        /// </summary>
        private void SetTransformPos(float y)
        {
            var pos = transform.localPosition;
            pos.y = y;
            transform.localPosition = pos;
        }




        void onSoldierBuilder_Start(object obj)
        {
            var turn = _world.Part<SoldierBuilderManager>().CurrentTurn;
            // Only turn 0 or lower plays the intro. Later turns log the turn number and leave the
            // badge as it is.
            if (turn > 0)
            {
                Debug.LogWarning($"CurrentTurn:{turn}");
                return;
            }
            CoroutineHelper.Start(PlayAnima());
        }

        /// <summary>
        /// 开始表演
        /// </summary>
        IEnumerator PlayAnima()
        {
            SetTransformPos(iconSize.x);
            var sizeDelta = SetBgSize(textSize.y);

            bool go = true;
            while (go)
            {
                // Shrinks 5 units per frame. With textSize (40, 200) the width steps 195, 190 … 45
                // and stops when it would reach 40, after 32 frames, so the last width set is 5
                // above textSize.x.
                sizeDelta.x -= 5;
                if (sizeDelta.x <= textSize.x)
                    go = false;
                else
                    bg.AsRT().sizeDelta = sizeDelta;
                yield return null;
            }
            bg.gameObject.SetActive(false);

            yield return Fold();
            PlayAnimaEnd = true;
        }


        //关闭
        IEnumerator Fold()
        {
            var pos = transform.localPosition;
            bool go = true;
            while (go)
            {
                // Moves up 1 unit per frame and stops once the next step would reach iconSize.y,
                // so the badge rests just below it.
                pos.y++;
                if (pos.y >= iconSize.y)
                    go = false;
                else
                    transform.localPosition = pos;
                yield return null;
            }
        }

        /// <summary>
        /// 打开
        /// </summary>
        IEnumerator Open()
        {
            var pos = transform.localPosition;
            bool go = true;
            while (go)
            {
                // Moves down 2 units per frame and stops just above iconSize.x, the shown
                // position.
                pos.y-=2;
                if (pos.y <= iconSize.x)
                    go = false;
                else
                    transform.localPosition = pos;
                yield return null;
            }
        }

        /// <summary>
        /// 鼠标移上去
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!PlayAnimaEnd)
                return;
            var v=bg.AsRT().sizeDelta;
            // Widens the background to textSize.y while keeping its height.
            bg.AsRT().sizeDelta = new Vector2(textSize.y, v.y);
            bg.gameObject.SetActive(true);
            CoroutineHelper.Start(Open());
        }

        /// <summary>
        /// 鼠标离开，收起
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            if (!PlayAnimaEnd)
                return;
            bg.gameObject.SetActive(false);
            CoroutineHelper.Start(Fold());
        }
    }
}

/*
 * Holds one queued animator callback: its start time, delay and callback, plus how many times it
 * may fire.
 */
using System;

namespace EVLARO.Core.SpineAnimationCtrl
{
    public class SpineAnimatorAction
    {
        public float Duration;
        public float StartAt;
        public Action Callback;
        public int InvokeTime = 0;
        public int MaxInvokeTime = 1;   // 最大触发次数
    }
}

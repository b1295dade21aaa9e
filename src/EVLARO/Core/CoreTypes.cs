/*
 * Declares shared core enums and interfaces: lifecycle hooks, a logic-update hook, keyed callback
 * messengers, a creation flag for structs, a system lifecycle that takes init data, and kinds of
 * raycast event.
 */
using System;

namespace EVLARO.Core
{
    public enum CursorCtrlMode
    {
        Move_1 = 0,
        Move_Err = 1,
        Skill_1 = 2,
        Skill_2 = 3,
        DrumUp = 4,
        DrumDown = 5,
        TowerSkill = 6,
        Move_2 = 7,
        Skill_3 = 8,
    }

    public interface IEnabled
    {
        void OnEnable();
        void OnDisable();
    }

    public interface ILogicUpdate
    {
        void LogicUpdate();
    }

    public interface IMessenger<K, V>
    {
        void Add(K msgID, Action<V> callback);
        void Remove(K msgID, Action<V> callback);
        void Broadcast(K msgID, V msg);
        void ClearAll();
    }

    public interface IOrderedMessenger<K, V>
    {
        void Add(K msgID, Action<V> callback, int weight = 0);
        /// <summary>
        /// Default implementation that turns the dispatch order into its integer value and passes
        /// it on as the weight, so implementers only write the int overload.
        /// </summary>
        void Add(K msgID, Action<V> callback, MessengerDispatchOrder order) => Add(msgID, callback, (int)order);
        void Remove(K msgID, Action<V> callback);
        void Broadcast(K msgID, V msg = default);
        /// <summary>
        /// Boxes msg and then casts it to V. If T is neither V nor convertible to V by reference or
        /// unboxing, the cast throws InvalidCastException.
        /// </summary>
        void Broadcast<T>(K msgID, T msg) => Broadcast(msgID, (V)(object)msg);
        void Abort(K msgID);
    }

    public interface IStruct
    {
        bool IsCreated { get; set; }
    }

    public interface ISystem
    {
        void OnInit(params object[] datas);
        void OnRelease();
        void OnEnable();
        void OnDisable();
    }

    public enum RaycastEventType
    {
        Click = 0,
        Long = 1,
        Double = 2,
    }
}

/*
 * Declares ECS building blocks: a timed command wrapping a component, component interfaces keyed
 * by type id and owning entity, and a system contract with type, order and enabled flag. It also
 * declares generic void delegates covering every combination of in, ref and by-value passing for
 * one and two parameters.
 */
using System;

namespace EVLARO.ECS
{
    public struct Command
    {
        public float Time;
        public IComponent Data;
    }

    public interface IComponent : IDisposable
    {
        int Type { get; }
        int EntityUID { get; set; }
    }

    public interface IEnumComponent : IComponent
    {
        int Enum { get; }
    }

    public interface IMessageComponent : IComponent
    {
        int ActiveFrameIndex { get; set; }
    }

    /// <summary>
    /// Separate from EVLARO.Core.ISystem: this one receives a World in OnInit and adds OnUpdate, a
    /// type, an order and an enabled flag.
    /// </summary>
    public interface ISystem
    {
        int Type { get; }
        int Order { get; }
        bool Enabled { get; set; }
        void OnInit(World world);
        void OnUpdate();
    }

    public interface ITargetEntity
    {
        int TargetEntityUID { get; set; }
    }

    public delegate void I<T0>(in T0 t0);
    public delegate void R<T0>(ref T0 t0);
    public delegate void V<T0>(T0 t0);

    public delegate void II<T0, T1>(in T0 t0, in T1 t1);
    public delegate void IR<T0, T1>(in T0 t0, ref T1 t1);
    public delegate void IV<T0, T1>(in T0 t0, T1 t1);
    public delegate void RI<T0, T1>(ref T0 t0, in T1 t1);
    public delegate void RR<T0, T1>(ref T0 t0, ref T1 t1);
    public delegate void RV<T0, T1>(ref T0 t0, T1 t1);
    public delegate void VI<T0, T1>(T0 t0, in T1 t1);
    public delegate void VR<T0, T1>(T0 t0, ref T1 t1);
    public delegate void VV<T0, T1>(T0 t0, T1 t1);
}

// Stands in for the shared framework's NationalInstruments.FeatureToggles: named on/off switches,
// off unless temporarily enabled in this process.
using System;
using System.Collections.Generic;

namespace NationalInstruments.FeatureToggles
{
    public enum CodeReadiness
    {
        UnderConstructionShipping,
        AlphaShipping
    }

    /// <summary>
    /// Marks a class that declares feature toggles.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportFeatureTogglesAttribute : Attribute
    {
    }

    /// <summary>
    /// Declares one toggle of the marked class; the declaration does not change its state.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ExposeFeatureToggleAttribute : Attribute
    {
        public ExposeFeatureToggleAttribute(string category, string description, string name, CodeReadiness readiness)
        {
        }
    }

    public abstract class FeatureTogglesProvider<T>
        where T : FeatureTogglesProvider<T>
    {
        protected static FeatureToggleValueCache CreateFeatureToggleValueCache(string name) => new FeatureToggleValueCache(name);
    }

    /// <summary>
    /// Reads one toggle's current state on each access.
    /// </summary>
    public sealed class FeatureToggleValueCache
    {
        private readonly string _name;

        internal FeatureToggleValueCache(string name)
        {
            _name = name;
        }

        public bool IsEnabled => FeatureToggleSupport.IsEnabled(_name);
    }

    /// <summary>
    /// Temporary overrides, newest last. A toggle takes the value of its newest override still in
    /// force, and is off when it has none; disposing an override withdraws it.
    /// </summary>
    public static class FeatureToggleSupport
    {
        private static readonly List<Override> Overrides = new List<Override>();

        public static IDisposable TemporarilyEnableFeature(string name) => new Override(name, true);

        public static IDisposable TemporarilyDisableFeature(string name) => new Override(name, false);

        internal static bool IsEnabled(string name)
        {
            lock (Overrides)
            {
                return Overrides.FindLast(o => o.Name == name)?.Value ?? false;
            }
        }

        private sealed class Override : IDisposable
        {
            public Override(string name, bool value)
            {
                Name = name;
                Value = value;
                lock (Overrides)
                {
                    Overrides.Add(this);
                }
            }

            public string Name { get; }

            public bool Value { get; }

            public void Dispose()
            {
                lock (Overrides)
                {
                    Overrides.Remove(this);
                }
            }
        }
    }
}

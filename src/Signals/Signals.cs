using System;
using System.Collections.Generic;

namespace WorldBuilder.Signals
{
    /// <summary>
    /// The world's shared signals, registered by whoever sets up the world and found by Guid.
    /// </summary>
    public class SignalsManager
    {
        public static SignalsManager Instance { get; } = new SignalsManager();

        Dictionary<Guid, object> m_Signals = new Dictionary<Guid, object>();

        public void Register(Guid signalGuid, object signal)
        {
            m_Signals[signalGuid] = signal;
        }

        /// <summary>
        /// The signal registered under this Guid, or null.
        /// </summary>
        public object GetValueByGuid(Guid signalGuid)
        {
            m_Signals.TryGetValue(signalGuid, out object signal);
            return signal;
        }
    }

    public class Signal<T>
    {
        public T Value { get; private set; }

        /// <summary>
        /// Raised with the old and the new value, only when the value changes.
        /// </summary>
        public event Action<T, T> OnValueChanged;

        public void ChangeValue(T value)
        {
            T oldValue = Value;
            Value = value;
            if (!EqualityComparer<T>.Default.Equals(oldValue, value))
                OnValueChanged?.Invoke(oldValue, value);
        }
    }

    public class BoolSignal : Signal<bool> { }
    public class IntSignal : Signal<int> { }
    public class FloatSignal : Signal<float> { }
    public class StringSignal : Signal<string> { }
    /// <summary>
    /// Its value is the Guid of a scene object.
    /// </summary>
    public class ObjectSignal : Signal<Guid> { }
}

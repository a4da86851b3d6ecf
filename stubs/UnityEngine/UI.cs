// Stand-in for the engine's UI components and events.
using System;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        private Action listeners;

        public void AddListener(Action call) => listeners += call;

        public void Invoke() => listeners?.Invoke();
    }

    public class UnityEvent<T> : UnityEventBase
    {
        private Action<T> listeners;

        public void AddListener(Action<T> call) => listeners += call;

        public void Invoke(T arg) => listeners?.Invoke(arg);
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture;
    }

    public class Slider : MonoBehaviour
    {
        /// <summary>
        /// A plain field here, which Unity's Slider.value is not: Unity clamps it to the slider's
        /// range and reports each change.
        /// </summary>
        public float value;
    }
}

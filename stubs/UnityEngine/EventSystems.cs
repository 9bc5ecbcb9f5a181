// Part of the stand-in for the Unity engine: EventSystem, PointerEventData and the pointer handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        internal static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject selected;

        // The most recently enabled EventSystem of the scene.
        public static EventSystem current => systems.Count > 0 ? systems[^1] : null;
        internal GameObject currentSelectedGameObject => selected;
        public void SetSelectedGameObject(GameObject selected) => this.selected = selected;

        void OnEnable() { systems.RemoveRef(this); systems.Add(this); }
        void OnDisable() => systems.RemoveRef(this);
    }

    /// <summary>
    /// An empty body: unlike Unity's module, this one reads no input and sends no pointer events.
    /// </summary>
    internal class StandaloneInputModule : UIBehaviour { }

    public class PointerEventData
    {
        /// <summary>
        /// The event system argument is dropped here, while Unity keeps it with the event data.
        /// </summary>
        internal PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; internal set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

// Stand-in for the Unity engine's event system: pointer clicks sent by code.
using System;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static EventSystem cur;

        /// <summary>
        /// With no EventSystem present, this stub makes one on a new object, where Unity returns
        /// null.
        /// </summary>
        public static EventSystem current => cur ? cur : cur = new GameObject("EventSystem").AddComponent<EventSystem>();

        /// <summary>
        /// This is empty here; Unity stores the selection and sends deselect and select events.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
        }

        private void OnEnable() => cur = this;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick((PointerEventData)d);

        // Sent to each handler on the target that is active and enabled.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            bool any = false;
            foreach (var c in target.GetComponents<Component>())
            {
                if (c is not T h || c is Behaviour b && !b.isActiveAndEnabled) continue;
                any = true;
                try
                {
                    functor(h, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return any;
        }
    }
}

// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, EventSystem (no UI under the pointer unless the host says so), PointerEventData, RaycastResult.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        /// <summary>
        /// Unity returns null without an EventSystem; this stub creates one on first read.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                if (_current == null)
                {
                    var go = new GameObject("EventSystem") { IsAsset = true };
                    _current = go.AddComponent<EventSystem>();
                }
                return _current;
            }
            set => _current = value;
        }

        public List<GameObject> UIUnderPointer = new List<GameObject>();   // host hook

        public bool IsPointerOverGameObject() => UIUnderPointer.Exists(g => g != null);

        /// <summary>
        /// Ignores eventData, unlike Unity's pointer raycast, and lists UIUnderPointer.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GameObject g in UIUnderPointer)
                if (g != null) raycastResults.Add(new RaycastResult { gameObject = g });
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}

// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events): plain holders, nothing
// is drawn. A click is the host calling onClick.Invoke on an interactable button.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Listeners.Add(call);

        public void RemoveAllListeners() => m_Listeners.Clear();

        public void Invoke()
        {
            foreach (var call in m_Listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Text : Behaviour
    {
        public string text = "";
        public int fontSize = 14;
    }
}

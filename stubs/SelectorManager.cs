// Stand-in for the Malbers selector asset-store package (MalbersAnimations.Selector): it keeps the
// items it shows instead of drawing them.
using System.Linq;
using UnityEngine;

namespace MalbersAnimations.Selector
{
    public class SelectorManager : MonoBehaviour
    {
        public GameObject ItemsRoot { get; private set; }

        public Transform[] Items { get; private set; }

        /// The given object's children become the items shown.
        public void SetNewItems(GameObject root)
        {
            ItemsRoot = root;
            Items = Enumerable.Range(0, root.transform.childCount).Select(root.transform.GetChild).ToArray();
        }
    }
}

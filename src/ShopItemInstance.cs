/*
 * Spawns the item's prefab as a child while enabled, placing it at the configured local position
 * and Euler rotation, and destroys it on disable, so each enable makes a fresh copy.
 */
using UnityEngine;

public class ShopItemInstance : MonoBehaviour
{
    public ShopItem Item;

    private GameObject m_ItemInstance;

    public Vector3 InstanceLocalPosition = Vector3.zero;
    public Vector3 InstanceLocalRotation = Vector3.zero;
    private void OnEnable()
    {
        m_ItemInstance = Instantiate(this.Item.Prefab, transform);
        m_ItemInstance.transform.localPosition = InstanceLocalPosition;
        m_ItemInstance.transform.localRotation = Quaternion.Euler(InstanceLocalRotation);
    }

    private void OnDisable()
    {
        if(m_ItemInstance != null)
        {
            Destroy(m_ItemInstance);
        }
    }
}

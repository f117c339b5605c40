/*
 * Spawns a shop item's prefab as a unit carrying the item's id and icon, and enables every Unit
 * when the battle starts. It counts enemy kills on the instance and deaths per shop item in static
 * tables that outlive the instance. Instance is set on Awake for other code to reach.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places purchased units, starts the battle and keeps its stats.
/// </summary>
public class CharacterPlacement : MonoBehaviour
{
    public static CharacterPlacement Instance;

    /// Deaths of placed units, by shop item id.
    public static readonly Dictionary<string, int> DeathsByShopItem = new Dictionary<string, int>();
    public static readonly Dictionary<string, Sprite> IconsByShopItem = new Dictionary<string, Sprite>();

    public int EnemiesKilled { get; private set; }

    public static int PlayCount
    {
        get { return PlayerPrefs.GetInt("bsPlayCount", 0); }

        set
        {
            PlayerPrefs.SetInt("bsPlayCount", value);
            PlayerPrefs.Save();
        }
    }

    void Awake()
    {
        Instance = this;
    }

    public void Place(ShopItem item, Vector3 position)
    {
        var unit = Unit.GetUnit(Instantiate(item.Prefab, position, Quaternion.identity));
        unit.ShopItemId = item.Id;
        unit.Icon = item.Icon;
    }

    public void StartBattle()
    {
        Unit.ResetAuras();
        // Reads the stored count and writes it back plus one, saving at once: 3 becomes 4.
        PlayCount++;
        foreach (var unit in FindObjectsOfType<Unit>())
        {
            unit.enabled = true;
        }
    }

    public void OnEnemyKilled()
    {
        EnemiesKilled++;
    }

    public static void AddDeathToStats(string shopItemId, Sprite icon)
    {
        // A missing id leaves deaths at 0, so the first death stores 1; the icon is overwritten by
        // the latest call.
        DeathsByShopItem.TryGetValue(shopItemId, out var deaths);
        DeathsByShopItem[shopItemId] = deaths + 1;
        IconsByShopItem[shopItemId] = icon;
    }
}

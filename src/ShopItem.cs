/*
 * Shop entry data: an id, its icon, and the prefab that Place spawns.
 */
using UnityEngine;

public class ShopItem : ScriptableObject
{
    public string Id;
    public Sprite Icon;
    public GameObject Prefab;
}

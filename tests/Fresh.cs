using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Each test starts on an empty scene with no PlayerPrefs or stats, and its output captured.
/// </summary>
static class Fresh
{
    public static readonly StringWriter Output = new StringWriter();

    public static void Start()
    {
        Console.SetOut(Output);
        Output.GetStringBuilder().Clear();
        PlayerPrefs.DeleteAll();
        CharacterPlacement.DeathsByShopItem.Clear();
        Host.Reset();
    }
}

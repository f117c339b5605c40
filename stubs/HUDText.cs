// Stand-in for the UHT HUD text asset-store package (bl_HUDText, bl_UHTUtils, HUDTextInfo): a
// floating text is printed with its target's name instead of drawn.
using System;
using UnityEngine;

public class HUDTextInfo
{
    public Transform Target;
    public string Text;
    public int Size;
    public Color Color;
    public float ExtraDelayTime;
    public float VerticalPositionOffset;

    public HUDTextInfo(Transform target, string text)
    {
        Target = target;
        Text = text;
    }
}

public class bl_HUDText : MonoBehaviour
{
    public void NewText(HUDTextInfo info) => Console.WriteLine($"{info.Target.name}: {info.Text}");
}

public static class bl_UHTUtils
{
    public static bl_HUDText GetHUDText => UnityEngine.Object.FindObjectOfType<bl_HUDText>();
}

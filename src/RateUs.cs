/*
 * Decides on Awake whether to show a rating prompt by comparing CharacterPlacement.PlayCount with
 * a target kept in PlayerPrefs, and counts each showing. The two buttons then raise or retire that
 * target.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUs : MonoBehaviour
{
    public GameObject RateUsPanel;

    [ContextMenu("Clear prefs")]
    public void DebugClear()
    {
        DisplayedCount = 0;
        TargetPlayCount = 5;
        CharacterPlacement.PlayCount = 0;
    }

    void Awake()
    {
        RateUsPanel.SetActive(CharacterPlacement.PlayCount >= TargetPlayCount);
        // activeInHierarchy is also false while a parent object is inactive, so such a showing is
        // not counted.
        if (RateUsPanel.activeInHierarchy)
        {
            DisplayedCount++;
        }
    }

    public void OnRateUsClicked()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
        // No play count can exceed int.MaxValue, so the prompt stops appearing.
        TargetPlayCount = int.MaxValue;
        RateUsPanel.SetActive(false);
    }

    public void OnLaterClicked()
    {
        if (DisplayedCount < 2)
        {
            // After the first showing a target of 5 becomes 10, whatever PlayCount is now.
            TargetPlayCount += 5;
        }
        else
        {
            TargetPlayCount = int.MaxValue;
        }
        RateUsPanel.SetActive(false);
    }

    static int TargetPlayCount
    {
        get { return PlayerPrefs.GetInt("bsTargetPlayCount", 5); }

        set
        {
            PlayerPrefs.SetInt("bsTargetPlayCount", value);
            PlayerPrefs.Save();
        }
    }

    static int DisplayedCount
    {
        get { return PlayerPrefs.GetInt("bsRateUsDisplayedCount", 0); }

        set
        {
            PlayerPrefs.SetInt("bsRateUsDisplayedCount", value);
            PlayerPrefs.Save();
        }
    }
}

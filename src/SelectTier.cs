/*
 * Maps each button by index to a tier object; a click stores that index and passes the matching
 * tier to the SelectorManager on this GameObject. After each selection, all buttons are
 * re-enabled, then locked by the saved level, and the selected one is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectTier : MonoBehaviour
{
    public Button[] Buttons;
    public GameObject[] Tiers;

    private int m_SelectedTierIndex;
    // Start is called before the first frame update
    void Start()
    {
        ActivateSelectedTier();

        for(int i=0;i<Buttons.Length;i++)
        {
            // Copies the loop counter so each lambda captures its own index instead of the
            // variable shared across iterations.
            int idx = i;
            Buttons[i].onClick.AddListener(() => OnClicked(idx));
        }
    }

    void ActivateButtons()
    {
        foreach (Button btn in Buttons)
        {
            btn.interactable = true;
        }
    }

    void CheckTierAvailability()
    {
        ActivateButtons();

        int lvlAvailable = PlayerPrefs.GetInt("__level");


        int unlockedTierCount;

        // Below level 10 one tier is open, below 15 two, below 25 three, and at 25 or more nothing
        // is locked. For example, level 12 gives 2, so buttons from index 2 up are disabled.
        if (lvlAvailable < 10)
        {
            unlockedTierCount = 1;
        }
        else if (lvlAvailable < 15)
        {
            unlockedTierCount = 2;
        }
        else if (lvlAvailable < 25)
        {
            unlockedTierCount = 3;
        }
        else
        {
            return;
        }
        for (int i = unlockedTierCount; i < Buttons.Length; i++)
        {
            Buttons[i].interactable = false;
            Buttons[i].GetComponent<TierButtonsHandler>().ButtonText();
        }
    }

    private void OnClicked(int idx)
    {
        m_SelectedTierIndex = idx;
        ActivateSelectedTier();
    }

    private void OnDestroy()
    {
        foreach (Button btn in Buttons)
        {
            btn.onClick.RemoveAllListeners();
        }
    }

    void ActivateSelectedTier()
    {
        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].interactable = !(m_SelectedTierIndex == i);
        }

        GetComponent<MalbersAnimations.Selector.SelectorManager>().SetNewItems(Tiers[m_SelectedTierIndex]);
    
        // Runs last so the level locks win over the selection state set above; it enables all
        // buttons first, so the selected one is disabled again.
        CheckTierAvailability();
        Buttons[m_SelectedTierIndex].interactable = false;
    }
}

/*
 * Drives one battle scene with no engine. Scene builds the battlefield, two Knight units placed
 * through CharacterPlacement from shop items, two Enemy units instantiated directly, and the
 * rate-us, tier and shop panels, with buttons wired to the preview, the ad player and the battle
 * start. After a first 0.02-second frame the screen is printed. Each line of standard input then
 * either hands a number of seconds to Host.Run or clicks the button of that name, and the screen
 * is printed again. The loop ends when input ends.
 */
using System;
using System.Linq;
using MalbersAnimations.Selector;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Plays Unity's part for one scene: builds it as the scene file would, then takes the player's
/// clicks from standard input, a button's name or "wait N" seconds a line, and prints the screen.
/// </summary>
static class Program
{
    static void Main()
    {
        var placement = Scene.Battlefield();
        var raptor = Scene.Item("raptor", Scene.UnitPrefab("Raptor", "Knight", 120f, 25f).gameObject);
        var archer = Scene.UnitPrefab("Archer", "Knight", 80f, 15f);
        (archer.IsRanged, archer.RangedAttackDistance, archer.Projectile) = (true, 10f, Host.Prefab("Arrow"));
        archer.Projectile.AddComponent<ProjectileCollider>();
        archer.gameObject.AddComponent<Archer>();
        placement.Place(raptor, new Vector3(-10, 0, -2));
        // Place gives each copy the item's ShopItemId and Icon; the enemies below get neither, as
        // they are instantiated directly.
        placement.Place(Scene.Item("archer", archer.gameObject), new Vector3(-12, 0, 2));
        Object.Instantiate(Scene.UnitPrefab("Rex", "Enemy", 150f, 20f).gameObject, new Vector3(10, 0, 0), Quaternion.identity);
        var ankylo = Scene.UnitPrefab("Ankylo", "Enemy", 150f, 15f);
        ankylo.AttackType = Unit.DinoAttackType.Area;
        Object.Instantiate(ankylo.gameObject, new Vector3(12, 0, 3), Quaternion.identity);

        var rateUs = Scene.RateUs();
        var selectTier = Scene.TierSelect();
        var preview = Scene.ShopPreview(raptor);
        Scene.Button("Open shop").onClick.AddListener(() => preview.gameObject.SetActive(true));
        Scene.Button("Close shop").onClick.AddListener(() => preview.gameObject.SetActive(false));
        var ads = new GameObject("Ads").AddComponent<RewardedAdPlayer>();
        ads.RewardGranted += () => Console.WriteLine("Reward granted");
        Scene.Button("Watch ad").onClick.AddListener(ads.PlayRewardedVideo);
        Scene.Button("Fight").onClick.AddListener(placement.StartBattle);

        Host.Frame(0.02f);
        PrintScreen(rateUs, selectTier, preview);
        // The print sits in the loop's iterator, so it also runs after a wait line's continue.
        for (string line; (line = Console.ReadLine()) != null; PrintScreen(rateUs, selectTier, preview))
        {
            Console.WriteLine("> " + line);
            if (line.StartsWith("wait "))
            {
                // "wait 1.5" runs 1.5 seconds. The invariant culture keeps the dot as the decimal
                // point on any machine, and a malformed number throws and ends the program.
                Host.Run(float.Parse(line.Substring(5), System.Globalization.CultureInfo.InvariantCulture));
                continue;
            }
            // As in Unity, only a button on screen can be clicked, and only while interactable.
            var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == line);
            if (button == null)
            {
                Console.WriteLine("No button \"" + line + "\" on screen");
            }
            else if (button.interactable)
            {
                button.onClick.Invoke();
            }
            // Missing, disabled and clicked buttons all cost one 0.02-second frame; a disabled one
            // is skipped without a message.
            Host.Frame(0.02f);
        }
    }

    static void PrintScreen(RateUs rateUs, SelectTier selectTier, ShopItemInstance preview)
    {
        // MathF.Round rounds halves to even, so 12.5 lives prints as 12.
        Console.WriteLine("Units: " + string.Join(", ", Object.FindObjectsOfType<Unit>().Select(u => $"{u.name} {Mathf.Round(u.lives)}")));
        Console.WriteLine("Rate-us panel: " + (rateUs.RateUsPanel.activeSelf ? "up" : "hidden"));
        Console.WriteLine("Tier buttons: " + string.Join(", ", selectTier.Buttons.Select(b => b.GetComponentInChildren<Text>().text + (b.interactable ? "" : " (disabled)"))));
        Console.WriteLine("Selector shows: " + selectTier.GetComponent<SelectorManager>().ItemsRoot.name);
        Console.WriteLine("Shop preview: " + (preview.transform.childCount > 0 ? preview.transform.GetChild(0).name : "none"));
        // Instance comes from CharacterPlacement's Awake. The death table lists only ids with a
        // recorded death, shown as "raptor 1".
        Console.WriteLine($"Enemies killed: {CharacterPlacement.Instance.EnemiesKilled}; deaths: " +
            string.Join(", ", CharacterPlacement.DeathsByShopItem.Select(d => $"{d.Key} {d.Value}")));
        Console.WriteLine();
    }
}

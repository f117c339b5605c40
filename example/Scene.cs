using MalbersAnimations.Selector;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Builds what the game's scene file holds: the battlefield and unit prefabs, with blank art.
/// </summary>
public static class Scene
{
    /// <summary>
    /// An empty scene with a camera, ground under a WalkArea, HUD text, effects and
    /// CharacterPlacement.
    /// </summary>
    public static CharacterPlacement Battlefield()
    {
        Host.Reset();
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var ground = new GameObject("Ground").AddComponent<BoxCollider>();
        ground.center = new Vector3(0, -0.5f, 0);
        ground.size = new Vector3(60, 1, 60);
        var area = ground.gameObject.AddComponent<WalkArea>();
        area.area = new Vector3(40, 10, 40);
        new GameObject("HUD").AddComponent<bl_HUDText>();
        var particles = new GameObject("Particles").AddComponent<Particles>();
        particles.SpeedAura = Effect("SpeedAura");
        particles.AttackSpeedAura = Effect("AttackSpeedAura");
        particles.HitEffect = Effect("HitEffect");
        particles.FreezeEffect = Effect("FreezeEffect");
        return new GameObject("CharacterPlacement").AddComponent<CharacterPlacement>();
    }

    static GameObject Effect(string name)
    {
        var effect = Host.Prefab(name);
        effect.AddComponent<ParticleSystem>();
        return effect;
    }

    /// <summary>
    /// A "Knight" or "Enemy" unit prefab attacking the other tag: agent, animator with the
    /// "Attacking" and "Die" states, sounds, collider, mouth and a head that looks at targets.
    /// </summary>
    public static Unit UnitPrefab(string name, string tag, float lives, float damage)
    {
        var go = Host.Prefab(name);
        go.tag = tag;
        go.AddComponent<NavMeshAgent>();
        go.AddComponent<Animator>().States.AddRange(new[]
        {
            new AnimatorState("Attacking", "Attack", 1f, ScriptableObject.CreateInstance<AttackingState>()),
            new AnimatorState("Die", "Die", 1f)
        });
        go.AddComponent<AudioSource>();
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 1, 0);
        box.size = new Vector3(1, 2, 1);
        var head = new GameObject("Head");
        head.transform.localPosition = new Vector3(0, 2, 0.5f);
        head.transform.SetParent(go.transform);
        head.AddComponent<AttackTarget>();
        go.AddComponent<HeadIKController>().Head = head.transform;
        var unit = go.AddComponent<Unit>();
        unit.Mouth = head.transform;
        unit.attackTag = tag == "Knight" ? "Enemy" : "Knight";
        unit.AttackType = Unit.DinoAttackType.Normal;
        unit.ArmorType = Unit.DinoArmorType.Normal;
        unit.lives = lives;
        unit.minDamage = unit.maxDamage = damage;
        unit.AttackSounds = unit.DeathSounds = new[] { new AudioClip() };
        return unit;
    }

    /// <summary>
    /// A shop item with a blank icon.
    /// </summary>
    public static ShopItem Item(string id, GameObject prefab)
    {
        var item = ScriptableObject.CreateInstance<ShopItem>();
        (item.Id, item.Icon, item.Prefab) = (id, new Sprite(), prefab);
        return item;
    }

    /// <summary>
    /// A button with a Text child showing its name.
    /// </summary>
    public static Button Button(string name, Transform parent = null)
    {
        var button = new GameObject(name);
        button.transform.SetParent(parent);
        var text = new GameObject("Text");
        text.transform.SetParent(button.transform);
        text.AddComponent<Text>().text = name;
        return button.AddComponent<Button>();
    }

    /// <summary>
    /// The rate-us prompt: its panel holds "Rate" and "Later".
    /// </summary>
    public static RateUs RateUs()
    {
        var root = new GameObject("RateUs");
        root.SetActive(false);
        var rateUs = root.AddComponent<RateUs>();
        rateUs.RateUsPanel = new GameObject("RateUsPanel");
        rateUs.RateUsPanel.transform.SetParent(root.transform);
        Button("Rate", rateUs.RateUsPanel.transform).onClick.AddListener(rateUs.OnRateUsClicked);
        Button("Later", rateUs.RateUsPanel.transform).onClick.AddListener(rateUs.OnLaterClicked);
        root.SetActive(true);
        return rateUs;
    }

    /// <summary>
    /// Buttons "Tier 1" to "Tier 4" and four tier roots with a dino each, shown by the selector.
    /// </summary>
    public static SelectTier TierSelect()
    {
        var root = new GameObject("SelectTier");
        root.AddComponent<SelectorManager>();
        var selectTier = root.AddComponent<SelectTier>();
        selectTier.Buttons = new Button[4];
        selectTier.Tiers = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            selectTier.Buttons[i] = Button("Tier " + (i + 1), root.transform);
            selectTier.Buttons[i].gameObject.AddComponent<TierButtonsHandler>().NotAvailableText = "Not available";
            selectTier.Tiers[i] = new GameObject("Tier " + (i + 1) + " dinos");
            new GameObject("Tier " + (i + 1) + " dino").transform.SetParent(selectTier.Tiers[i].transform);
        }
        return selectTier;
    }

    /// <summary>
    /// A hidden shop panel that previews the item while it is shown.
    /// </summary>
    public static ShopItemInstance ShopPreview(ShopItem item)
    {
        var panel = new GameObject("ShopPanel");
        panel.SetActive(false);
        var preview = panel.AddComponent<ShopItemInstance>();
        preview.Item = item;
        preview.InstanceLocalPosition = new Vector3(0, 0, 2);
        preview.InstanceLocalRotation = new Vector3(0, 180, 0);
        return preview;
    }
}

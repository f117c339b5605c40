using UnityEngine;
using UnityEngine.AI;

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
}

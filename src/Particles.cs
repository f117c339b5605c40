/*
 * Holds the scene's effect prefabs and lets static calls spawn them through the single instance
 * set on Awake, so Awake must run before any call. Auras are parented to the unit and kept; hit
 * and freeze effects are placed in the world, played and destroyed after EffectLifetime seconds.
 */
using UnityEngine;

/// <summary>
/// The scene's effects. Played effects are destroyed after EffectLifetime seconds.
/// </summary>
public class Particles : MonoBehaviour
{
    public GameObject SpeedAura;
    public GameObject AttackSpeedAura;
    public GameObject HitEffect;
    public GameObject FreezeEffect;
    public float EffectLifetime = 1f;

    private static Particles s_Instance;

    void Awake()
    {
        s_Instance = this;
    }

    public static void InstantiateSpeedAura(Transform unit)
    {
        Instantiate(s_Instance.SpeedAura, unit);
    }

    public static void InstantiateAttackSpeedAura(Transform unit)
    {
        Instantiate(s_Instance.AttackSpeedAura, unit);
    }

    public static void PlayHitEffect(Vector3 position)
    {
        Play(s_Instance.HitEffect, position);
    }

    public static void PlayFreezeEffect(Vector3 position)
    {
        Play(s_Instance.FreezeEffect, position);
    }

    private static void Play(GameObject prefab, Vector3 position)
    {
        var effect = Instantiate(prefab, position, Quaternion.identity);
        // The prefab needs a ParticleSystem, as Scene's Effect adds; without one GetComponent
        // gives null and Play throws.
        effect.GetComponent<ParticleSystem>().Play();
        Destroy(effect, s_Instance.EffectLifetime);
    }
}

/*
 * Checks AttackManager.ComputeAttackDamage directly on two bare units, with no battle or frames.
 * The assembly attribute here turns off parallel runs for every test class, since they all share
 * the static scene, Time and PlayerPrefs.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DamageTests
{
    static Unit NewUnit()
    {
        var go = new GameObject("unit");
        return go.AddComponent<Unit>();
    }

    [Fact]
    public void NormalAttackOnArmoredIsScaledByTableAndUpgradedArmor()
    {
        Host.Reset();
        var attacker = NewUnit();
        attacker.AttackType = Unit.DinoAttackType.Normal;
        attacker.minDamage = attacker.maxDamage = 20f;
        var attacked = NewUnit();
        attacked.ArmorType = Unit.DinoArmorType.Armored;
        attacked.ArmorStrength = 2;

        // 20 × 0.6 × (1 − 0.05) = 11.4, the same table factor and armor share as the level 3 case
        // below.
        Assert.Equal(11.4f, AttackManager.ComputeAttackDamage(attacker, attacked), 3);

        // Level 3: 26 damage × 0.6, armor 0.05 upgraded to 0.065.
        attacker.Level = 3;
        Assert.Equal(26f * 0.6f * (1f - 0.065f), AttackManager.ComputeAttackDamage(attacker, attacked), 3);
    }
}

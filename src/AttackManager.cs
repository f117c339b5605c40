/*
 * Computes the damage one Unit deals to another. It starts from a random roll in the attacker's
 * level-upgraded damage range, scales it by a multiplier chosen from the target's armor type and
 * the attacker's attack type, then reduces it by an armor fraction looked up from the target's
 * armor strength. The code is static and keeps no state of its own besides Unity's random
 * generator.
 */
using System;
using System.Linq;

class AttackManager
{
    /// <summary>
    /// Fraction of damage absorbed, indexed by attacked.ArmorStrength, so strength must be 0
    /// through 10 or the lookup throws; strength 0 absorbs nothing.
    /// </summary>
    private static readonly float[] ArmorValues = {0f, 0.02f, 0.05f, 0.07f, 0.09f, 0.11f, 0.12f, 0.13f, 0.14f, 0.15f, 0.16f};

    public static float ComputeAttackDamage(Unit attacker, Unit attacked)
    {
        var damage = GetRandomDamage(attacker);
        var attackedArmorType = attacked.ArmorType;
        var attackerAttackType = attacker.AttackType;
        // Stays 1 for any armor or attack type pair not matched below, so such pairs take unscaled
        // damage.
        var increaseFactor = 1f;
        if (attackedArmorType == Unit.DinoArmorType.Weak)
        {
            switch (attackerAttackType)
            {
                case Unit.DinoAttackType.Weak:
                    increaseFactor = 0.7f;
                    break;
                case Unit.DinoAttackType.Normal:
                    increaseFactor = 1f;
                    break;
                case Unit.DinoAttackType.Area:
                    increaseFactor = 1.5f;
                    break;
                case Unit.DinoAttackType.Ranged:
                    increaseFactor = 1.2f;
                    break;
            }
        }
        else if (attackedArmorType == Unit.DinoArmorType.Normal)
        {
            switch (attackerAttackType)
            {
                case Unit.DinoAttackType.Weak:
                    increaseFactor = 1.2f;
                    break;
                case Unit.DinoAttackType.Normal:
                    increaseFactor = 1f;
                    break;
                case Unit.DinoAttackType.Area:
                    increaseFactor = 0.8f;
                    break;
                case Unit.DinoAttackType.Ranged:
                    increaseFactor = 1f;
                    break;
            }
        }
        else if (attackedArmorType == Unit.DinoArmorType.Armored)
        {
            switch (attackerAttackType)
            {
                case Unit.DinoAttackType.Weak:
                    increaseFactor = 1.5f;
                    break;
                case Unit.DinoAttackType.Normal:
                    increaseFactor = 0.6f;
                    break;
                case Unit.DinoAttackType.Area:
                    increaseFactor = 1.2f;
                    break;
                case Unit.DinoAttackType.Ranged:
                    increaseFactor = 0.8f;
                    break;
            }
        }

        // For example, a roll of 10 from an Area attacker on a Weak-armored target becomes 15
        // here.
        damage *= increaseFactor;
        // The armor fraction is upgraded with the attacker's level, not the target's, and
        // subtracted from 1; if the upgraded fraction reaches 1 or more, the result is zero or
        // negative.
        damage *= (1f - Unit.GetUpgradedValue(ArmorValues[attacked.ArmorStrength], attacker.Level));
        return damage;
    }
    /**
     * from the upgraded minimum to the upgraded maximum
     */
    private static float GetRandomDamage(Unit attacker)
    {
        // get the upgraded range
        var minDamage = Unit.GetUpgradedValue(attacker.minDamage, attacker.Level);
        var maxDamage = Unit.GetUpgradedValue(attacker.maxDamage, attacker.Level);

        // set a randomized damage        
        var randomDamage = UnityEngine.Random.Range(minDamage, maxDamage);

        return randomDamage;
    }
}

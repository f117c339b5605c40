/*
 * Runs battles on the stub engine's frame loop and checks how they end. Each test resets
 * everything through NewBattlefield, builds units as Scene prefabs, copies them into the scene
 * with Spawn and calls StartBattle on the placement. It then steps 0.02 s frames with Host.Frame,
 * Host.Run or RunUntil and reads lives, targets, agent speeds and the captured log. Spawned units
 * are "(Clone)" copies that have already had Awake and OnEnable, while the prefab stays out of the
 * scene and out of FindObjectOfType. Time, the Host lists, PlayerPrefs and CharacterPlacement's
 * statics are shared, so each part of a test that starts over calls NewBattlefield again.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BattleTests
{
    static CharacterPlacement NewBattlefield()
    {
        Fresh.Start();
        return Scene.Battlefield();
    }

    /// <summary>
    /// The Instantiate overload sets position and rotation only after the copy's Awake and OnEnable
    /// have run, so those messages still see the prefab's transform.
    /// </summary>
    static Unit Spawn(Unit prefab, float x, float z = 0f) =>
        Object.Instantiate(prefab.gameObject, new Vector3(x, 0, z), Quaternion.identity).GetComponent<Unit>();

    /// <summary>
    /// A new prefab is built on every call, so changing one spawned unit's fields never reaches
    /// another. The 100 lives and 30 damage are what the later checks count from, for example one
    /// hit taking 100 to 70.
    /// </summary>
    static Unit Spawn(string tag, float x, float z = 0f) => Spawn(Scene.UnitPrefab(tag, tag, 100f, 30f), x, z);

    /// <summary>
    /// The check runs before each frame, and the loop stops after the given simulated time even if
    /// the condition never holds, so a broken battle fails an assertion instead of hanging. At 60 s
    /// that is about 3000 frames.
    /// </summary>
    static void RunUntil(Func<bool> done, float seconds = 60f)
    {
        for (float t = 0; t < seconds && !done(); t += 0.02f) Host.Frame(0.02f);
    }

    [Theory]
    [InlineData(30f, 10f)]
    [InlineData(10f, 30f)]
    public void PlacedUnitAndEnemyFightUntilOneSideIsLeft(float placedDamage, float enemyDamage)
    {
        var placement = NewBattlefield();
        var dino = Scene.UnitPrefab("Raptor", "Knight", 100f, placedDamage).gameObject;
        var skin = Host.Prefab("RaptorSkin");
        dino.transform.SetParent(skin.transform);
        skin.AddComponent<CloneDinoWithDifferentSkin>().Dino = dino;
        var item = Scene.Item("raptor", skin);
        // Two owned copies. The last assertion expects one of them to be taken away only when the
        // placed raptor loses.
        PlayerPrefs.SetInt("bsOwnedraptor", 2);
        placement.Place(item, new Vector3(-5, 0, 0));
        var placed = Object.FindObjectOfType<Unit>();
        var enemy = Spawn(Scene.UnitPrefab("Rex", "Enemy", 100f, enemyDamage), 5);

        placement.StartBattle();
        Assert.Equal("raptor", placed.ShopItemId);
        Assert.Equal(1, CharacterPlacement.PlayCount);
        RunUntil(() => placed.Dead || enemy.Dead);
        // Another 3.1 s of frames, so that work following the death has run before the unit count
        // and the tallies are read.
        Host.Run(3.1f);

        // Both strike on the same frames and four hits kill. The placed unit acts first in a frame,
        // so its killing blow comes before the enemy's fourth.
        var placedWins = placedDamage > enemyDamage;
        var loserHit = placedWins ? "Rex(Clone): -30" : "Raptor: -30";
        // Debug drops a message equal to the one just before it, so this count depends on other
        // output falling between successive hits.
        Assert.Equal(4, Fresh.Output.ToString().Split('\n').Count(l => l == loserHit));
        // The loser deals 10 a hit. If the placed unit wins, the enemy lands 3 hits before dying:
        // 100 − 30 = 70. If the enemy wins, the placed unit gets in all 4 of its hits first: 100 −
        // 40 = 60.
        Assert.Equal(placedWins ? 70f : 60f, (placedWins ? placed : enemy).lives);
        Assert.Single(Object.FindObjectsOfType<Unit>());
        Assert.Equal(placedWins ? 1 : 0, placement.EnemiesKilled);
        CharacterPlacement.DeathsByShopItem.TryGetValue("raptor", out var deaths);
        Assert.Equal(placedWins ? 0 : 1, deaths);
        // The item's icon is recorded only when the placed unit died.
        Assert.Equal(!placedWins, CharacterPlacement.IconsByShopItem.ContainsValue(item.Icon));
        Assert.Equal(placedWins ? 2 : 1, PlayerPrefs.GetInt("bsOwnedraptor"));
    }

    [Fact]
    public void AreaRangedAndTailAttacksHitAsTheirKindDoes()
    {
        NewBattlefield();
        var area = Spawn("Knight", -3);
        area.AttackType = Unit.DinoAttackType.Area;
        var near = Spawn("Enemy", 3);
        var alsoNear = Spawn("Enemy", 3, 2);
        var far = Spawn("Enemy", 3, 12);
        // With its agent off it stays 12 units from the struck enemy, outside the area hit, so it
        // keeps 100.
        far.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
        CharacterPlacement.Instance.StartBattle();
        RunUntil(() => near.lives < 100f);
        // Area on Normal armor: 30 × 0.8.
        Assert.Equal(new[] { 76f, 76f, 100f }, new[] { near.lives, alsoNear.lives, far.lives });

        NewBattlefield();
        var archer = Scene.UnitPrefab("Archer", "Knight", 100f, 30f);
        (archer.IsRanged, archer.RangedAttackDistance, archer.Projectile) = (true, 10f, Host.Prefab("Arrow"));
        archer.Projectile.AddComponent<ProjectileCollider>();
        archer = Spawn(archer, -8);
        var target = Spawn("Enemy", 8);
        CharacterPlacement.Instance.StartBattle();
        RunUntil(() => target.lives < 100f);
        Assert.Equal(70f, target.lives);
        Assert.NotNull(Object.FindObjectOfType<ProjectileCollider>());
        // The projectile is still in the scene at the first hit and must be gone within one more
        // second.
        Host.Run(1f);
        Assert.Null(Object.FindObjectOfType<ProjectileCollider>());

        NewBattlefield();
        var tailed = Spawn("Knight", -3);
        tailed.HasTail = true;
        var hit = Spawn("Enemy", 3);
        var hitCollider = hit.GetComponent<Collider>();
        CharacterPlacement.Instance.StartBattle();
        Host.Frame(0.02f);
        tailed.OnTailHit(hitCollider, hit.transform.position);
        RunUntil(() => tailed.GetComponent<Animator>().GetBool("Attacking"));
        Host.Run(1f);
        // Neither the tail hit made before the attack nor a second of attacking has hurt the
        // enemy. The lines below show the tailed unit dealing its 30 through OnTailHit while
        // Attacking is set, leaving 70.
        Assert.Equal(100f, hit.lives);
        RunUntil(() => tailed.GetComponent<Animator>().GetBool("Attacking"));
        tailed.OnTailHit(hitCollider, hit.transform.position);
        Assert.Equal(70f, hit.lives);
    }

    [Fact]
    public void SpreadSharesEnemiesOutAmongAlliesButNotForEnemiesOrArchers()
    {
        NewBattlefield();
        var archer = Spawn("Knight", -5, -2);
        archer.gameObject.AddComponent<Archer>();
        var first = Spawn("Knight", -5);
        var second = Spawn("Knight", -5, -1);
        var nearEnemy = Spawn("Enemy", 5);
        var farEnemy = Spawn("Enemy", 5, 0.5f);
        foreach (var unit in new[] { archer, first, second, nearEnemy, farEnemy }) unit.spread = true;
        CharacterPlacement.Instance.StartBattle();
        Host.Frame(0.02f);
        // The archer is not counted, so the first takes the nearest enemy and the second the other.
        Assert.Equal(nearEnemy.transform, archer.currentTarget);
        Assert.Equal(nearEnemy.transform, first.currentTarget);
        Assert.Equal(farEnemy.transform, second.currentTarget);
        // Though spread is set on them too, both enemies pick first, the nearest ally: 10 units
        // away, against √102.25 for second and √106.25 for the archer.
        Assert.Equal(first.transform, nearEnemy.currentTarget);
        Assert.Equal(first.transform, farEnemy.currentTarget);
    }

    [Fact]
    public void WithNoEnemyUnitsWanderOnTheGroundInsideTheWalkArea()
    {
        NewBattlefield();
        var unit = Spawn("Knight", 0);
        CharacterPlacement.Instance.StartBattle();
        var visited = new System.Collections.Generic.HashSet<(int, int)>();
        for (int i = 0; i < 1500; i++)
        {
            Host.Frame(0.02f);
            var p = unit.transform.position;
            Assert.True(Math.Abs(p.x) <= 20f && Math.Abs(p.z) <= 20f && p.y == 0f);
            // Integer division cuts toward zero, so cell 0 spans x and z from −4.99 to 4.99 and
            // the other cells five units each. More than three cells therefore means the unit left
            // the middle.
            visited.Add(((int)p.x / 5, (int)p.z / 5));
        }
        Assert.True(visited.Count > 3);

        var walkArea = Object.FindObjectOfType<WalkArea>();
        Host.Send(walkArea, "OnDrawGizmosSelected");
        // Sending the editor message by hand checks that the walk area draws a green wire cube at
        // its center with its size.
        Assert.Equal((walkArea.center, walkArea.area, Color.green), Gizmos.LastWireCube);
    }

    [Fact]
    public void AurasSpeedUpTheirSideAndRegenerationHealsOnePercentASecond()
    {
        NewBattlefield();
        var aura = Spawn("Knight", -15);
        (aura.SpeedAura, aura.DefenseAbilities) = (true, new[] { Unit.DefenseAbilityType.RegenerateLives });
        var ally = Spawn("Knight", -15, 5);
        var enemy = Spawn("Enemy", 15);
        CharacterPlacement.Instance.StartBattle();
        Host.Frame(0.02f);
        // The speed aura raises its own side from 10 to 10.5, 5%, for the aura unit and its ally,
        // while the enemy keeps 10.
        Assert.Equal(new[] { 10.5f, 10.5f, 10f }, new[] { aura, ally, enemy }.Select(u => u.GetComponent<UnityEngine.AI.NavMeshAgent>().speed));
        Assert.Single(aura.GetComponentsInChildren<ParticleSystem>());

        aura.lives = 50f;
        Host.Run(1f);
        // One second of regeneration turns 50 into 51, that is 1% of the 100 starting lives,
        // checked to one decimal place.
        Assert.Equal(51f, aura.lives, 1);

        // An attack speed aura takes the 2 s between attacks down to 1.9 s: more hits in 40 s.
        NewBattlefield();
        var fast = Spawn("Knight", -3);
        (fast.AttackSpeedAura, fast.lives) = (true, 1000f);
        var slow = Spawn("Enemy", 3);
        slow.lives = 1000f;
        CharacterPlacement.Instance.StartBattle();
        Host.Run(40f);
        Assert.True(slow.lives < fast.lives);
    }

    [Fact]
    public void ParalysisStopsAUnitForTwoSeconds()
    {
        NewBattlefield();
        var unit = Spawn("Knight", -15);
        Spawn("Enemy", 15);
        CharacterPlacement.Instance.StartBattle();
        Host.Frame(0.02f);
        unit.Paralyze();
        Host.Frame(0.02f);
        var position = unit.transform.position;
        Host.Run(1.9f);
        Assert.Equal(position, unit.transform.position);
        Assert.Equal(0f, unit.GetComponent<Animator>().speed);
        // 0.02 + 1.9 + 0.2 s after Paralyze is past the two seconds, so the unit moves again and
        // its animator is back to speed 1.
        Host.Run(0.2f);
        Assert.NotEqual(position, unit.transform.position);
        Assert.Equal(1f, unit.GetComponent<Animator>().speed);
    }

    [Fact]
    public void DescriptionsListStatsAtLevelAndAbilities()
    {
        var unit = Scene.UnitPrefab("Rex", "Enemy", 100f, 20f);
        unit.maxDamage = 30f;
        (unit.SpeedAura, unit.AttackSpeedAura) = (true, true);
        unit.AttackAbilities = new[] { Unit.AttackAbilityType.CriticalAttack, Unit.AttackAbilityType.Paralyze };
        unit.DefenseAbilities = new[] { Unit.DefenseAbilityType.AttackDiversion, Unit.DefenseAbilityType.RegenerateLives };
        // The level argument counts from zero, so 9 is shown as 10. At that level damage is 1.9
        // times the base: 20 × 1.9 = 38 and 30 × 1.9 = 57.
        Assert.Equal("Level: 10 / 10\r\nDamage: 38 - 57 \r\nLives: 100\r\nSpeed: Medium\r\nArmor: Normal\r\nAttack: Normal\r\n", unit.GetDescription(9));
        Assert.Equal("Critical Attack\nFreezing Attack\nAttack Diversion\nLife Regeneration\nSpeed Aura\nAttack Speed Aura\n", unit.GetAbilitiesDescription(0));
    }
}

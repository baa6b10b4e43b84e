using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Terresquall;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job, in the example's scenes, driven through the stand-in's input and frame loop.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Looked up on every use, so it follows a reload to the new player. With no active
    /// Player-tagged object in the scene, the lookup gives null and this throws.
    /// </summary>
    private static Transform Player => GameObject.FindWithTag("Player").transform;

    /// <summary>
    /// Clears every static input and time setting that an earlier test may have left behind before
    /// loading.
    /// </summary>
    private static void Load(int scene)
    {
        Engine.scenes = Program.BuildList;
        Time.timeScale = 1;
        Input.touches = new Touch[0];
        Input.mouseButtons = new bool[3];
        VirtualJoystick.axes.Clear();
        SceneManager.LoadScene(scene);
        // A frame of zero seconds, so the loaded scene has been stepped once before the test acts,
        // without any game time passing.
        Engine.Frame(0);
    }

    /// <summary>Runs frames for so many seconds of game time, which a hit-stop slows.</summary>
    private static void Run(float seconds)
    {
        // The step is Time.deltaTime, not the fixed 0.02, so a lowered time scale makes the same
        // span take more frames. The 0.001 slack absorbs float rounding: for Run(0.1) at scale 1,
        // t goes 0, 0.02, …, 0.08 and then about 0.1, which is not below 0.099. That gives five
        // frames rather than a sixth one caused by a sum of 0.0999999.
        for (float t = 0; t < seconds - 0.001f; t += Time.deltaTime) Engine.Frame(0.02f);
    }

    private static T Tagged<T>(string tag) => GameObject.FindWithTag(tag).GetComponent<T>();

    /// <summary>
    /// Only non-public fields declared on the object's own class are found. A wrong name makes
    /// GetField give null and the call throw.
    /// </summary>
    private static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    private static void Near(Vector3 expected, Vector3 actual, float within = 0.01f) =>
        Assert.True((expected - actual).magnitude < within, $"expected {expected}, got {actual}");

    /// <summary>Holds the stick one way until the player has gone so many cells, then lets go.</summary>
    private static void Walk(int x, int y, int cells)
    {
        // The goal is fixed from the starting cell. The stick is held for at most 100 frames (2 s)
        // until the player is within 0.01 of the goal, then released, and one extra frame lets the
        // release take effect.
        Vector3 goal = Player.position + new Vector3(x, y) * cells;
        VirtualJoystick.axes[1] = new Vector2(x, y);
        for (int i = 0; i < 100 && (Player.position - goal).magnitude > 0.01f; i++) Engine.Frame(0.02f);
        VirtualJoystick.axes.Clear();
        Engine.Frame(0.02f);
    }

    private static GameObject StartBattle()
    {
        Load(1);
        // Three cells to the right reaches the scene's combat trigger, as BattleStarts shows.
        Walk(1, 0, 3);
        return GameObject.FindWithTag("Enemy");
    }

    /// <summary>Holds a finger on a world point for so many frames, as the camera moves.</summary>
    private static void Hold(Vector3 world, int frames, TouchPhase phase = TouchPhase.Stationary)
    {
        for (int i = 0; i < frames; i++)
        {
            // The screen point is recomputed every frame because the camera may have moved since
            // the last one.
            Input.touches = new[] { new Touch { position = Camera.main.WorldToScreenPoint(world), phase = phase } };
            Engine.Frame(0.02f);
        }
    }

    /// <summary>
    /// Shared across tests. A destroyed orb is never the same reference as a new one, so stale
    /// entries cannot hide a fresh orb.
    /// </summary>
    private static readonly HashSet<CombatChecker> seen = new HashSet<CombatChecker>();

    /// <summary>Runs until an orb appears that was not there before.</summary>
    private static CombatChecker NextOrb()
    {
        for (int i = 0; i < 500; i++)
        {
            // HashSet.Add is true only for an orb not yet in the set, so the predicate both picks
            // the first new orb and records it. The search gives up after 500 frames, which is 10
            // s.
            CombatChecker orb = UnityEngine.Object.FindObjectsOfType<CombatChecker>().FirstOrDefault(seen.Add);
            if (orb) return orb;
            Engine.Frame(0.02f);
        }
        throw new Exception("no new orb");
    }

    /// <summary>Holds a finger on the orb until it is gone.</summary>
    private static void Chase(CombatChecker orb)
    {
        // The orb tests false once destroyed, so the chase ends as soon as it is gone, or after
        // 150 frames. Clearing the touches afterwards lifts the finger.
        for (int i = 0; i < 150 && orb; i++) Hold(orb.transform.position, 1);
        Input.touches = new Touch[0];
    }

    /// <summary>
    /// Hit labels show the damage with a minus sign. "-5" parses to -5 and is negated to a hit of
    /// 5.
    /// </summary>
    private static int[] Hits() => UnityEngine.Object.FindObjectsOfType<TMP_Text>()
        .Where(t => t.name == "HitText").Select(t => -int.Parse(t.text)).ToArray();

    /// <summary>
    /// The enemy's HP label reads "current/max".
    /// </summary>
    private static string HpText => GameObject.FindWithTag("Enemy").transform.Find("HpText").GetComponent<TMP_Text>().text;

    [Fact]
    public void BootSceneLoadsTheGame()
    {
        Load(0);
        // The Player only exists after the next frame, so the boot scene brings in the game during
        // its own first frame.
        Assert.Null(GameObject.FindWithTag("Player"));
        Engine.Frame(0.02f);
        Assert.NotNull(GameObject.FindWithTag("Player"));
        Assert.NotNull(GameObject.FindWithTag("LevelGen"));
    }

    [Fact]
    public void FloorIsBuiltStepByStepWithEachBranchItsOwnLength()
    {
        Load(1);
        LevelGenStepSys gen = Tagged<LevelGenStepSys>("LevelGen");
        // Fixes the first branch's length at 3. The loop below changes it to 6 once branching
        // starts.
        gen.SubRange_Min = gen.SubRange_Max = 3;
        int subSteps = 0;
        for (int i = 0; i < 1000 && gen.mode != LevelGenStepSys.Mode.Done; i++)
        {
            // Counted before the frame runs, so each counted frame is a branch step that frame
            // will take.
            if (gen.mode == LevelGenStepSys.Mode.Sub) subSteps++;
            Engine.Frame(0.02f);
            // The first branch's length is drawn as the main path ends; the later ones after that.
            if (gen.mode == LevelGenStepSys.Mode.Sub) gen.SubRange_Min = gen.SubRange_Max = 6;
        }
        // A branch of length n takes n steps and one more to close.
        Assert.Equal(4 + 7 * (gen.SubFq - 1), subSteps);

        BoundsInt b = gen.tm.cellBounds;
        // cellBounds leaves max out, so max - min is the count of columns and rows to scan.
        List<TileBase> tiles = (from x in Enumerable.Range(b.min.x, b.max.x - b.min.x)
                                from y in Enumerable.Range(b.min.y, b.max.y - b.min.y)
                                let t = gen.tm.GetTile(new Vector3Int(x, y))
                                where t != null
                                select t).ToList();
        Assert.Equal(gen.StartTile, gen.tm.GetTile(new Vector3Int(0, 0)));
        Assert.Single(tiles, t => t == gen.StartTile);
        Assert.Single(tiles, t => t == gen.EndTile);
        Assert.Equal(gen.SubFq, tiles.Count(t => t == gen.ItemTile));
        Assert.DoesNotContain(gen.TempTile, tiles);

        // With no branches the floor is done when the main path is.
        Load(1);
        gen = Tagged<LevelGenStepSys>("LevelGen");
        gen.SubFq = 0;
        // Fifty frames are enough for a floor with no branches to reach Done.
        Run(1);
        Assert.Equal(LevelGenStepSys.Mode.Done, gen.mode);
    }

    [Fact]
    public void StickMovesThePlayerCellByCell()
    {
        Load(1);
        Vector3 start = Player.position;
        VirtualJoystick.axes[1] = new Vector2(0.9f, -0.5f);
        Engine.Frame(0.02f);
        // Only x moved on a stick of (0.9, -0.5), and only y moved below on (0.3, -0.6). In these
        // two cases the larger component chose the single cell step.
        Near(start + new Vector3(1, 0), Player.position);
        Run(0.1f);
        // A further 0.1 s with the stick still held adds no second step.
        Near(start + new Vector3(1, 0), Player.position);
        VirtualJoystick.axes[1] = new Vector2(0.3f, -0.6f);
        Run(0.14f);
        Near(start + new Vector3(1, -1), Player.position);

        // With the grid script disabled, the player stays put even though the stick is still held.
        Player.GetComponent<PlayerGridSystem>().enabled = false;
        Run(1);
        Near(start + new Vector3(1, -1), Player.position);
    }

    [Fact]
    public void HandPointsAlongTheStick()
    {
        Load(1);
        Transform hand = Player.Find("Hand");
        VirtualJoystick.axes[1] = new Vector2(-0.6f, 0.8f);
        Engine.Frame(0.02f);
        // The stick (-0.6, 0.8) already has length 1, so the hand's up must equal it exactly.
        Near(new Vector3(-0.6f, 0.8f), hand.up);
        VirtualJoystick.axes.Clear();
        Run(0.1f);
        // Letting go keeps the last direction rather than resetting the hand.
        Near(new Vector3(-0.6f, 0.8f), hand.up);
    }

    [Fact]
    public void CameraClosesInOnThePlayerAndGoesWithIt()
    {
        Load(1);
        Transform cam = Camera.main.transform;
        Walk(0, 1, 1);
        // The camera's goal is the player's position with z set back to -10.
        Vector3 goal = Player.position + new Vector3(0, 0, -10);
        float before = (goal - cam.position).magnitude;
        Engine.Frame(0.02f);
        // After one frame the camera has closed at least 10% of the gap but has not yet arrived.
        Assert.InRange((goal - cam.position).magnitude, 0.001f, before * 0.9f);
        Run(1);
        Near(goal, cam.position);

        UnityEngine.Object.Destroy(Player.gameObject);
        Run(0.04f);
        // The camera is removed within two frames of its player being destroyed.
        Assert.False(cam);
    }

    [Fact]
    public void ShadowClearsRoundThePlayer()
    {
        Load(1);
        Tilemap shadow = ShadowClear.Ins.GetComponent<Tilemap>();
        Engine.Frame(0.02f);
        // With the player at the origin, (0, 2) is cleared while (0, 3) and (2, 2) stay shadowed.
        // One step up then clears (0, 3).
        Assert.Null(shadow.GetTile(new Vector3Int(0, 2)));
        Assert.NotNull(shadow.GetTile(new Vector3Int(0, 3)));
        Assert.NotNull(shadow.GetTile(new Vector3Int(2, 2)));
        Walk(0, 1, 1);
        Assert.Null(shadow.GetTile(new Vector3Int(0, 3)));
    }

    [Fact]
    public void DoorRebuildsTheFloorOrLoadsItsScene()
    {
        Load(1);
        // 1.5 s is enough for the first floor to finish building.
        Run(1.5f);
        LevelGenStepSys gen = Tagged<LevelGenStepSys>("LevelGen");
        Tilemap shadow = ShadowClear.Ins.GetComponent<Tilemap>();
        PlayerGridSystem grid = Player.GetComponent<PlayerGridSystem>();
        Assert.Equal(LevelGenStepSys.Mode.Done, gen.mode);
        Walk(-1, 0, 3);
        Assert.False(grid.enabled);
        DoorTrigger door = UnityEngine.Object.FindObjectsOfType<DoorTrigger>().Single();
        // Run(0.98) is 49 frames, so the floor is still Done. The 50th frame, at 1 s after the
        // door was reached, starts a rebuild in Main mode.
        Run(0.98f);
        Assert.Equal(LevelGenStepSys.Mode.Done, gen.mode);
        Engine.Frame(0.02f);
        Assert.Equal(LevelGenStepSys.Mode.Main, gen.mode);
        Assert.True(grid.enabled);
        // The shadow is cleared at the moment of the rebuild and filled in again within 0.1 s.
        Assert.Null(shadow.GetTile(new Vector3Int(0, 0)));
        Run(0.1f);
        Assert.NotNull(shadow.GetTile(new Vector3Int(0, 0)));
        Assert.False(door);

        Load(1);
        // Setting the door's private loadScene to 1 makes the same door load scene 1 instead of
        // rebuilding. The old player is then destroyed, and the new scene has its own single door.
        Program.Set(UnityEngine.Object.FindObjectsOfType<DoorTrigger>().Single(), "loadScene", 1);
        Transform player = Player;
        Walk(-1, 0, 3);
        Assert.False(player);
        Run(1.5f);
        Assert.Equal(LevelGenStepSys.Mode.Done, Tagged<LevelGenStepSys>("LevelGen").mode);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<DoorTrigger>());
    }

    [Fact]
    public void PerkIsGivenOnce()
    {
        Load(1);
        GetPerk pickup = UnityEngine.Object.FindObjectsOfType<GetPerk>().Single();
        Walk(0, 1, 3);
        // Exactly one perk is taken, and it comes from the pickup's own list. The label and icon
        // colour show that the pickup was used.
        Perk perk = Assert.Single(PlayerInventory.Inv.perks);
        Assert.Contains(perk, Get<List<Perk>>(pickup, "perks"));
        Assert.Equal("You Got " + perk.perkName + "!", pickup.transform.Find("Label").GetComponent<TMP_Text>().text);
        Assert.Equal(Get<Color>(pickup, "usedCol"), pickup.transform.Find("Icon").GetComponent<SpriteRenderer>().color);
        Walk(0, -1, 1);
        // Leaving and stepping back onto the used pickup adds nothing.
        Walk(0, 1, 1);
        Assert.Single(PlayerInventory.Inv.perks);
    }

    [Fact]
    public void BattleStarts()
    {
        Load(1);
        Transform spawnPoint = GameObject.FindWithTag("SpawnPoint").transform;
        CombatCheck trigger = UnityEngine.Object.FindObjectsOfType<CombatCheck>().Single();
        Walk(1, 0, 3);
        GameObject enemy = GameObject.FindWithTag("Enemy");
        // Reaching the trigger starts the Combat director and moves the enemy under the Combat
        // child of the CombaScene object, near the spawn point. It also swaps grid movement for
        // combat movement and removes the trigger.
        Assert.Equal(PlayState.Playing, Tagged<PlayableDirector>("Combat").state);
        Assert.Equal(GameObject.FindWithTag("CombaScene").transform.Find("Combat"), enemy.transform.parent);
        Near(spawnPoint.position, enemy.transform.position, 0.5f);
        Assert.False(Player.GetComponent<PlayerGridSystem>().enabled);
        Assert.True(Player.GetComponent<CombatMovement>().enabled);
        Assert.False(trigger);
        Assert.True(NextOrb());
    }

    [Fact]
    public void TouchOrMouseMovesThePlayerInBattle()
    {
        StartBattle();
        Vector3 start = Player.position, goal = start + new Vector3(0.25f, 0);
        Hold(goal, 1, TouchPhase.Began);
        // A new touch moves the player 0.1 toward the finger in one frame.
        Near(start + new Vector3(0.1f, 0), Player.position);
        Hold(goal, 5);
        // Five more frames reach the goal 0.25 away without overshooting it.
        Near(goal, Player.position);
        Hold(goal + new Vector3(3, 0), 5, TouchPhase.Ended);
        // An ended touch is ignored, even one far from the player.
        Near(goal, Player.position);

        Input.touches = new Touch[0];
        Input.mouseButtons[0] = true;
        Input.mousePosition = Camera.main.WorldToScreenPoint(goal + new Vector3(0, -3));
        Engine.Frame(0.02f);
        // A held left mouse button moves the player like a touch does, 0.1 toward the pointer.
        Near(goal + new Vector3(0, -0.1f), Player.position, 0.02f);
        Input.mouseButtons[0] = false;
        Run(0.1f);
        Near(goal + new Vector3(0, -0.1f), Player.position, 0.02f);
    }

    [Fact]
    public void OrbsHitTheEnemyAndChargeTheUltimate()
    {
        StartBattle();
        int damage = Tagged<PlayerStats>("PlayerStat").damage;

        // An orb left alone is gone after its time.
        CombatChecker orb = NextOrb();
        Camera cam = Camera.main;
        // The orb has to spawn inside the camera's view, give or take 0.1.
        Vector3 min = cam.ViewportToWorldPoint(Vector3.zero), max = cam.ViewportToWorldPoint(new Vector3(1, 1));
        Assert.InRange(orb.transform.position.x, min.x - 0.1f, max.x + 0.1f);
        Assert.InRange(orb.transform.position.y, min.y - 0.1f, max.y + 0.1f);
        // Only checked when the orb spawned more than 1.5 from the player: it is still there at
        // 4.9 s and gone by 5.1 s.
        if ((orb.transform.position - Player.position).magnitude > 1.5f)
        {
            Run(4.9f);
            Assert.True(orb);
            Run(0.2f);
            Assert.False(orb);
        }

        // Touched orbs hit for damage-2 to damage each; after four hits the next orb is the ultimate.
        while (Hits().Length < 4)
        {
            orb = NextOrb();
            Assert.Equal("Orb(Clone)", orb.name);
            Chase(orb);
            Assert.False(orb);
        }
        Assert.All(Hits(), hit => Assert.InRange(hit, damage - 2, damage));
        string[] hp = HpText.Split('/');
        // The HP shown must be the maximum less the sum of every hit so far.
        Assert.Equal(int.Parse(hp[1]) - Hits().Sum(), int.Parse(hp[0]));

        // Marking all current orbs as seen makes the next new orb the one spawned after the four
        // hits.
        foreach (CombatChecker old in UnityEngine.Object.FindObjectsOfType<CombatChecker>()) seen.Add(old);
        orb = NextOrb();
        Assert.Equal("UltOrb(Clone)", orb.name);
        int before = Hits().Length;
        // Touched a moment before it would expire, then left and touched again while it strikes.
        Vector3 aside = orb.transform.position + new Vector3(1.2f, 0);
        Player.position = aside;
        while (Get<float>(orb, "timeStay") > 0.2f) Engine.Frame(0.02f);
        Hold(orb.transform.position, 8);
        Run(0.05f);
        Hold(aside + new Vector3(1, 0), 10);
        Chase(orb);
        Run(1);
        Assert.False(orb);
        // Each later hit should be a quarter of the damage, rounded down, but at least 1. For
        // example, damage 10 gives hits of 2, and exactly five such hits are expected.
        Assert.Equal(5, Hits().Skip(before).Count(hit => hit == Math.Max(1, damage / 4)));
        // The time scale is back to 1 once the ultimate has ended.
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void EnemyFlashesWhenHitAndDiesAtZero()
    {
        GameObject enemy = StartBattle();
        Run(0.1f);
        Assert.Equal("60/60", HpText);
        SpriteRenderer[] art = enemy.transform.Find("Art").GetComponentsInChildren<SpriteRenderer>();
        Color[] colors = art.Select(r => r.color).ToArray();
        Color hitColor = Get<Color>(enemy.GetComponent<EnemyHP>(), "hitColor");
        while (Hits().Length == 0) Chase(NextOrb());
        // The first hit turns every sprite under Art to hitColor, and one 0.02 s frame later the
        // original colours are back.
        Assert.All(art, r => Assert.Equal(hitColor, r.color));
        Run(0.02f);
        Assert.Equal(colors, art.Select(r => r.color));

        while (enemy.GetComponent<EnemySequence>().enabled) Chase(NextOrb());
        Assert.Equal("0/60", HpText);
        Run(0.45f);
        CamFollow[] patterns = null;
        for (int i = 0; i < 10 && enemy; i++)
        {
            // The patterns are collected on each frame until the enemy is gone, so the last list
            // holds those alive just before its removal.
            patterns = UnityEngine.Object.FindObjectsOfType<CamFollow>().Where(f => f.player == enemy.transform).ToArray();
            Engine.Frame(0.02f);
        }
        Assert.False(enemy);
        Assert.Equal(PlayState.Playing, Tagged<PlayableDirector>("World").state);
        Engine.Frame(0.02f);
        // One frame after the enemy is removed, every pattern that was still following it has been
        // destroyed.
        Assert.All(patterns.Where(f => f.enabled), f => Assert.False(f));
        // Those that had stopped following are still cleared after their time.
        Assert.Contains(patterns, f => f && !f.enabled);
        Run(3);
        Assert.All(patterns, f => Assert.False(f));

        // A hit that lands just before the enemy is removed gives the game its pace back.
        enemy = StartBattle();
        Engine.Frame(0.02f);
        enemy.GetComponent<EnemyHP>().GetDamage(60);
        Run(0.49f);
        Engine.Frame(0.015f);
        enemy.GetComponent<EnemyHP>().GetDamage(1);
        Run(0.01f);
        Assert.False(enemy);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void EnemyFacesThePlayerAndFiresPatternsInTurn()
    {
        GameObject enemy = StartBattle();
        Transform art = enemy.transform.Find("Art");
        var patterns = new List<(CamFollow pattern, float time)>();
        // Records each new pattern that follows the enemy, with the scaled time at which it first
        // appeared, over 6.5 s.
        for (float t = 0; t < 6.5f; t += Time.deltaTime)
        {
            Engine.Frame(0.02f);
            foreach (CamFollow f in UnityEngine.Object.FindObjectsOfType<CamFollow>())
            {
                if (f.player == enemy.transform && patterns.All(p => p.pattern != f)) patterns.Add((f, t));
            }
        }
        // The enemy's art turns to face the player.
        Near((Player.position - art.position).normalized, art.up);
        Assert.Equal(new[] { "Fan(Clone)", "Pair(Clone)", "Fan(Clone)" }, patterns.Select(p => p.pattern.name));
        Assert.Equal(2, patterns[1].time - patterns[0].time, 0.03);
        Assert.Equal(2, patterns[2].time - patterns[1].time, 0.03);

        // A pattern follows for 3 s, then stays until 6 s.
        Assert.True(patterns[1].pattern.enabled);
        CamFollow first = patterns[0].pattern;
        Assert.False(first.enabled);
        Assert.True(first);
        // Brings the first pattern's age to 6.05 s. For example, a pattern that appeared at 0.5 s
        // needs Run(0.05).
        Run(6.05f - (6.5f - patterns[0].time));
        Assert.False(first);
    }

    [Fact]
    public void BulletsLockOnThenFireOnce()
    {
        StartBattle();
        // After 2.1 s the first fan has spawned, and those are the bullets taken here.
        Run(2.1f);
        AmmoSystem[] fan = UnityEngine.Object.FindObjectsOfType<AmmoSystem>();
        Run(1.5f);
        foreach (AmmoSystem bullet in fan)
        {
            Near((Player.position - bullet.transform.position).normalized, bullet.transform.up);
            // After a further 1.5 s the fan bullets point at the player but are not yet moving.
            Assert.Equal(0, bullet.GetComponent<Rigidbody2D>().velocity.sqrMagnitude);
        }

        // The pair has no lock time: it keeps the rotation it spawned with, and fires after charging.
        Run(0.6f);
        // Bullets that appeared after the fan are the pair.
        AmmoSystem[] pair = UnityEngine.Object.FindObjectsOfType<AmmoSystem>().Except(fan).ToArray();
        Quaternion spawned = pair[0].transform.rotation;
        Run(1.7f);
        Assert.All(fan.Concat(pair), bullet => Assert.Equal(0, bullet.GetComponent<Rigidbody2D>().velocity.sqrMagnitude));
        Run(0.2f);
        Assert.Equal(spawned, pair[0].transform.rotation);
        foreach (AmmoSystem bullet in fan.Concat(pair))
        {
            // Once fired, every bullet moves along its own up at a speed of 15.
            Near(bullet.transform.up * 15, bullet.GetComponent<Rigidbody2D>().velocity);
        }
    }
}

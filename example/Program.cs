// The host's part, which the Unity player and the scene files play in the real game: the build
// list of two scenes made in code, the frame loop at 50 frames a game second, and the player's
// input read from standard input, one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using SmoothShakeFree;
using Terresquall;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// Builds the scenes, runs the frame loop and takes the player's input.
/// </summary>
public static class Program
{
    public const float FrameTime = 0.02f;
    public static readonly Action[] BuildList = { BootScene, GameScene };

    private static Vector3 finger;
    private static TouchPhase? fingerPhase;

    public static void Main()
    {
        Engine.scenes = BuildList;
        SceneManager.LoadScene(0);
        Engine.Frame(0);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A command is its word and how many numbers follow it, as "stick 2".
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float[] n = w.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
            string command = w.Length == 0 || n.Any(float.IsNaN) ? "" : w[0] + " " + n.Length;
            if (command == "stick 2") VirtualJoystick.axes[1] = new Vector2(Mathf.Clamp(n[0], -1, 1), Mathf.Clamp(n[1], -1, 1));
            else if (command == "touch 2") (finger, fingerPhase) = (new Vector3(n[0], n[1]), TouchPhase.Began);
            else if (command == "lift 0") fingerPhase = fingerPhase == null ? null : TouchPhase.Ended;
            else if (command == "wait 1") for (int i = 0; i < Math.Round(n[0] / FrameTime); i++) Frame();
            else if (command == "look 0") Look();
            else Console.WriteLine("Commands: stick X Y (-1..1, stick 0 0 lets go) | touch X Y (a world point) | lift | wait SECONDS | look");
        }
    }

    /// <summary>
    /// One frame, with the held finger turned into screen pixels through the camera.
    /// </summary>
    private static void Frame()
    {
        Camera cam = Camera.main;
        Input.touches = fingerPhase == null || !cam ? new Touch[0]
            : new[] { new Touch { position = cam.WorldToScreenPoint(finger), phase = fingerPhase.Value } };
        fingerPhase = fingerPhase == TouchPhase.Ended ? null : fingerPhase == null ? null : TouchPhase.Stationary;
        Engine.Frame(FrameTime);
    }

    /// <summary>
    /// Prints the floor round the player, then each live object that has a collider.
    /// </summary>
    private static void Look()
    {
        GameObject player = GameObject.FindWithTag("Player");
        if (!player)
        {
            Console.WriteLine("Nothing to see yet.");
            return;
        }
        Tilemap floor = GameObject.FindWithTag("LevelGen").GetComponent<LevelGenStepSys>().tm;
        Tilemap shadow = ShadowClear.Ins.GetComponent<Tilemap>();
        Vector3Int at = floor.WorldToCell(player.transform.position);
        Console.WriteLine("@ you, # shadow, S start, E end, I item, . path, , branch, T branch being built");
        for (int y = 5; y >= -5; y--)
        {
            char[] row = new char[21];
            for (int x = -10; x <= 10; x++)
            {
                Vector3Int cell = at + new Vector3Int(x, y);
                TileBase tile = floor.GetTile(cell);
                row[x + 10] = x == 0 && y == 0 ? '@' : shadow.GetTile(cell) ? '#' : !tile ? ' ' : tile.name == "Main" ? '.' : tile.name == "Sub" ? ',' : tile.name[0];
            }
            Console.WriteLine(new string(row));
        }
        foreach (CircleCollider2D c in UnityEngine.Object.FindObjectsOfType<CircleCollider2D>())
        {
            string path = c.name;
            for (Transform t = c.transform.parent; t; t = t.parent) path = t.name + "/" + path;
            Console.WriteLine($"{path} at {(Vector2)c.transform.position}");
        }
    }

    private static void BootScene()
    {
        Set(Make("Boot").AddComponent<ChangeScene>(), "sceneToLoad", 1);
    }

    private static void GameScene()
    {
        GameObject cam = Make("Main Camera", "MainCamera", null, new Vector3(0.5f, 0.5f, -10));
        cam.AddComponent<Camera>();
        Set(cam.AddComponent<CamFollow>(), "autoFind", true);
        Make("Shake", "ShakeHit", cam.transform).AddComponent<SmoothShake>();
        Make("SpawnPoint", "SpawnPoint", cam.transform, new Vector3(0, 3, 10));

        LevelGenStepSys gen = Make("LevelGen", "LevelGen").AddComponent<LevelGenStepSys>();
        gen.tm = Make("Floor").AddComponent<Tilemap>();
        (gen.StartTile, gen.EndTile, gen.ItemTile) = (new Tile("Start"), new Tile("End"), new Tile("Item"));
        (gen.MainTile, gen.SubTile, gen.TempTile) = (new Tile("Main"), new Tile("Sub"), new Tile("Temp"));
        (gen.Delay, gen.MainRange, gen.SubFq, gen.SubRange_Min, gen.SubRange_Max) = (0, 30, 3, 3, 6);
        GameObject shadow = Make("Shadow");
        shadow.AddComponent<Tilemap>();
        Set(shadow.AddComponent<ShadowClear>(), "shadowTile", new Tile("Shadow"));

        GameObject player = Make("Player", "Player", null, Cell(0, 0));
        player.AddComponent<PlayerGridSystem>();
        player.AddComponent<CombatMovement>().enabled = false;
        Collider(player, 0.4f);
        Make("Hand", "Untagged", player.transform).AddComponent<Hand>();

        GameObject stat = Make("PlayerStat", "PlayerStat");
        PlayerStats stats = stat.AddComponent<PlayerStats>();
        (stats.damage, stats.spawnSpeed) = (10, 1);
        stat.AddComponent<PlayerInventory>();
        Make("World", "World").AddComponent<PlayableDirector>();
        Make("Combat", "Combat").AddComponent<PlayableDirector>();

        GameObject combat = Make("Combat", "Untagged", Make("CombatScene", "CombaScene").transform);
        GameObject manager = Make("GameManager", "CombatSpawn", combat.transform);
        Slider ult = Make("UltBar", "Untagged", manager.transform).AddComponent<Slider>();
        ult.maxValue = 4;
        Set(manager.AddComponent<CombatSpawn>(), "orb", Orb(null), "ultOrb", Orb(Prefab("UltEffect")), "plrStat", stats, "ultSli", ult);

        GameObject perk = Make("Perk", "Untagged", null, Cell(0, 3));
        Collider(perk, 0.4f);
        AudioSource chime = perk.AddComponent<AudioSource>();
        chime.clip = new AudioClip("Chime");
        var perks = new List<Perk> { new Perk { perkName = "Swift Step" }, new Perk { perkName = "Sharp Edge" }, new Perk { perkName = "Thick Skin" } };
        Set(perk.AddComponent<GetPerk>(), "anim", perk.AddComponent<PlayableDirector>(), "perks", perks,
            "itemName", Make("Label", "Untagged", perk.transform).AddComponent<TMP_Text>(),
            "art", Make("Icon", "Untagged", perk.transform).AddComponent<SpriteRenderer>(),
            "usedCol", new Color(0.4f, 0.4f, 0.4f), "gainSound", chime);

        GameObject battle = Make("Battle", "Untagged", null, Cell(3, 0));
        Collider(battle, 0.4f);
        Set(battle.AddComponent<CombatCheck>(), "enemyPrefabs", Enemy());

        GameObject door = Make("Door", "Untagged", null, Cell(-3, 0));
        Collider(door, 0.4f);
        door.AddComponent<DoorTrigger>();
    }

    private static GameObject Orb(GameObject ultEffect)
    {
        GameObject orb = Prefab(ultEffect ? "UltOrb" : "Orb");
        Set(orb.AddComponent<CombatChecker>(), "isUlt", ultEffect);
        Collider(orb, 0.5f);
        return orb;
    }

    private static GameObject Enemy()
    {
        GameObject enemy = Prefab("Enemy", "Enemy");
        Collider(enemy, 0.5f);
        GameObject art = Make("Art", "Untagged", enemy.transform);
        art.AddComponent<SpriteRenderer>();
        Make("Eye", "Untagged", art.transform, new Vector3(0, 0.3f)).AddComponent<SpriteRenderer>().color = new Color(0, 0, 0);
        AudioSource hit = enemy.AddComponent<AudioSource>();
        hit.clip = new AudioClip("Hit");
        GameObject indicator = Prefab("HitIndicator");
        Make("HitText", "Untagged", indicator.transform).AddComponent<TMP_Text>();
        Set(enemy.AddComponent<EnemyHP>(), "enemyArt", art, "hp", 60, "hitColor", new Color(1, 0, 0),
            "hpBar", Make("HpBar", "Untagged", enemy.transform).AddComponent<Slider>(),
            "hpText", Make("HpText", "Untagged", enemy.transform).AddComponent<TMP_Text>(),
            "hitSound", hit, "deadSound", new AudioClip("Dead"), "hitPar", Prefab("HitParticles").AddComponent<ParticleSystem>(), "hitInd", indicator);
        Set(enemy.AddComponent<EnemySequence>(), "enemyArt", art.transform, "bulletPatterns", new List<GameObject> { Pattern("Fan", 2, -1, 0, 1), Pattern("Pair", 0, -0.5f, 0.5f) },
            "attackAnim", Make("Attack", "Untagged", enemy.transform).AddComponent<PlayableDirector>());
        return enemy;
    }

    /// <summary>
    /// Bullets side by side; with lockTime 0 they fire the way they spawn, without turning.
    /// </summary>
    private static GameObject Pattern(string name, float lockTime, params float[] xs)
    {
        GameObject pattern = Prefab(name);
        pattern.AddComponent<CamFollow>().offset = Vector3.zero;
        foreach (float x in xs)
        {
            GameObject bullet = Make("Bullet", "Untagged", pattern.transform, new Vector3(x, 0));
            bullet.AddComponent<Rigidbody2D>();
            Collider(bullet, 0.2f);
            AudioSource shot = bullet.AddComponent<AudioSource>();
            shot.clip = new AudioClip("Shot");
            Set(bullet.AddComponent<AmmoSystem>(), "lockTime", lockTime, "shootSound", shot,
                "warningPar", Make("Warning", "Untagged", bullet.transform).AddComponent<ParticleSystem>(),
                "chargingPar", Make("Charging", "Untagged", bullet.transform).AddComponent<ParticleSystem>());
        }
        return pattern;
    }

    private static Vector3 Cell(int x, int y) => new Vector3(x + 0.5f, y + 0.5f);

    private static GameObject Make(string name, string tag = "Untagged", Transform parent = null, Vector3 at = default)
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.position = (parent ? parent.position : Vector3.zero) + at;
        go.transform.SetParent(parent);
        return go;
    }

    private static GameObject Prefab(string name, string tag = "Untagged")
    {
        GameObject go = Make(name, tag);
        Engine.MakePrefab(go);
        return go;
    }

    private static void Collider(GameObject go, float radius)
    {
        go.AddComponent<CircleCollider2D>().radius = radius;
    }

    /// <summary>
    /// Sets fields as the inspector would, private ones too: name, value, name, value...
    /// </summary>
    public static T Set<T>(T target, params object[] pairs)
    {
        for (int i = 0; i < pairs.Length; i += 2)
        {
            FieldInfo field = null;
            for (Type t = target.GetType(); field == null; t = t.BaseType)
            {
                field = t.GetField((string)pairs[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            field.SetValue(target, pairs[i + 1]);
        }
        return target;
    }
}

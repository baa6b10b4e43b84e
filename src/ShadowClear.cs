using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// The fog over the map, on a Tilemap of its own: laid over a square around the origin, and
/// cleared round the player's cell as it moves.
/// </summary>
public class ShadowClear : MonoBehaviour
{
    public static ShadowClear Ins;

    [SerializeField] private Tile shadowTile;
    [SerializeField] private int size = 40;
    [SerializeField] private int radius = 2;
    private Tilemap shadowMap;
    private Transform player;

    void Awake()
    {
        Ins = this;
        shadowMap = GetComponent<Tilemap>();
    }

    void Start()
    {
        player = GameObject.FindWithTag("Player").transform;
        Init();
    }

    void Update()
    {
        Vector3Int cell = shadowMap.WorldToCell(player.position);
        for (int x = -radius; x <= radius; x++)
        {
            for (int y = -radius; y <= radius; y++)
            {
                if (x * x + y * y <= radius * radius)
                {
                    shadowMap.SetTile(cell + new Vector3Int(x, y), null);
                }
            }
        }
    }

    /// <summary>
    /// Lays the shadow again over the whole square, as for a new floor.
    /// </summary>
    public void Init()
    {
        for (int x = -size; x <= size; x++)
        {
            for (int y = -size; y <= size; y++)
            {
                shadowMap.SetTile(new Vector3Int(x, y), shadowTile);
            }
        }
    }
}

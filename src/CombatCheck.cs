/*
 * Acts as a trigger that starts a battle when the Player-tagged object enters it: it plays the
 * Combat-tagged PlayableDirector, spawns the enemy prefab at the SpawnPoint under the Combat child
 * of the CombaScene-tagged object, calls BeginBattle and removes itself. Start caches these tagged
 * objects, so they must exist when it runs.
 */
using UnityEngine;
using UnityEngine.Playables;

public class CombatCheck : MonoBehaviour
{
    [SerializeField] private GameObject enemyPrefabs;
    private PlayerStats plrStat;
    private Transform combatScene;
    private Transform spawnPoint;

    private GameObject combat;
    void Start()
    {
        combat = GameObject.FindWithTag("Combat");
        spawnPoint = GameObject.FindWithTag("SpawnPoint").transform;
        plrStat = GameObject.FindWithTag("PlayerStat").GetComponent<PlayerStats>();
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "Player")
        {
            combat.GetComponent<PlayableDirector>().Play();

            Transform combatScenes = GameObject.FindWithTag("CombaScene").transform;
            combatScene = combatScenes.Find("Combat");
            var spawnedEnemy = Instantiate(enemyPrefabs, spawnPoint.position, Quaternion.identity);
            spawnedEnemy.transform.SetParent(combatScene);
            
            plrStat.BeginBattle();

            Destroy(gameObject);
        }
    }
}

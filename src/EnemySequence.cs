/*
 * Drives one enemy's attacks. On start it asks the sibling GameManager's CombatSpawn to begin
 * combat, and each frame it turns the art toward the player. A loop spawns bullet pattern prefabs
 * under the combat scene. Each pattern gets this enemy as its CamFollow target and is removed by a
 * timer that runs on the pattern itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Faces the player every frame and fires each bullet pattern in list order, one every
/// timeBetweenPatterns seconds, until EnemyHP stops it at zero hp.
/// </summary>
public class EnemySequence : MonoBehaviour
{
    [Header("Bullet Pattern Prefabs")]
    [SerializeField] private Transform enemyArt;
    [SerializeField] private List<GameObject> bulletPatterns;
    [SerializeField] private PlayableDirector attackAnim;

    [SerializeField] private float timeBetweenPatterns = 2f;
    
    private Transform combatScene;
    private int currentIndex = 0;

    GameObject playerObj;
    void Start()
    {
        playerObj = GameObject.FindWithTag("Player");

        transform.parent.Find("GameManager").GetComponent<CombatSpawn>().StartCombat();
        StartCoroutine(AttackSequenceLoop());
    }
    private void Update()
    {
        Vector3 dir = (playerObj.transform.position - enemyArt.position).normalized;
        // Atan2(x, y) measures clockwise from +Y, so negating it gives the Z rotation that points
        // the art's up axis at the player; a player straight to the right gives 90 and a rotation
        // of -90.
        float angle = Mathf.Atan2(dir.x, dir.y) * Mathf.Rad2Deg;

        enemyArt.rotation = Quaternion.Euler(0f, 0f, -angle);
    }

    /// <summary>
    /// Turns off the pattern's CamFollow 3 s after it spawns and destroys the pattern 3 s after
    /// that, 6 s in all.
    /// </summary>
    IEnumerator Delay(Transform bullet) {
        yield return new WaitForSeconds(3f);

        bullet.gameObject.GetComponent<CamFollow>().enabled = false;
        yield return new WaitForSeconds(3f);
        Destroy(bullet.gameObject);
    }
    private IEnumerator AttackSequenceLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(timeBetweenPatterns);
            // The animation plays before the empty-list check, so it still plays once when no
            // patterns are set.
            attackAnim.Play();
            if (bulletPatterns.Count == 0)
            {
                Debug.LogWarning("No bullet patterns assigned.");
                yield break;
            }

            GameObject pattern = bulletPatterns[currentIndex];
            if (pattern != null)
            {
                combatScene = GameObject.FindWithTag("CombaScene").transform;
                combatScene = combatScene.Find("Combat");
                Transform art = Instantiate(pattern, enemyArt.position, enemyArt.rotation).transform;
                art.SetParent(combatScene);
                art.GetComponent<CamFollow>().player = this.gameObject.transform;

                // Run on the pattern itself, so its cleanup outlives this enemy.
                art.GetComponent<CamFollow>().StartCoroutine(Delay(art));
            }

            // Advances past null entries too; with three patterns the index runs 0, 1, 2, 0.
            currentIndex = (currentIndex + 1) % bulletPatterns.Count;
            
        }
    }
}

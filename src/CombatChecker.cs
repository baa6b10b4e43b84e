/*
 * Runs a damage orb that expires after timeStay seconds unless the Player-tagged object touches
 * it. A normal orb then adds a hit in CombatSpawn, deals random damage near PlayerStats.damage to
 * the Enemy-tagged EnemyHP, starts the shake and disappears; with isUlt set it spawns isUlt and
 * runs Ultimate instead.
 */
using System.Collections;
using System.Collections.Generic;
using SmoothShakeFree;
using UnityEngine;

public class CombatChecker : MonoBehaviour
{
    private PlayerStats plrStat;
    [SerializeField] private float timeStay = 5;
    [SerializeField] private SmoothShake shake;

    [SerializeField] private GameObject isUlt;
    private bool used;
    void Start()
    {
        plrStat = GameObject.FindWithTag("PlayerStat").GetComponent<PlayerStats>();
        shake = GameObject.FindWithTag("ShakeHit").GetComponent<SmoothShake>();
    }

    void Update()
    {
        timeStay -= Time.deltaTime;
        // A used ultimate orb stays until Ultimate destroys it.
        if (timeStay <= 0 && !used)
        {
            Destroy(this.gameObject);
        }
    }
    IEnumerator Ultimate()
    {
        // With time scaled to 0.01, the 0.02-second scaled wait lasts about 2 real seconds.
        Time.timeScale = 0.01f;
        yield return new WaitForSeconds(0.02f);
        Time.timeScale = 1;
        
        EnemyHP eHP = GameObject.FindWithTag("Enemy").GetComponent<EnemyHP>();
        
        // Each hit is a quarter of damage, truncated, with a minimum of 1; damage 10 gives 2 per
        // hit, so 10 over the five hits.
        eHP.GetDamage(Mathf.Max(1, (int)(plrStat.damage * 0.25f)));
        yield return new WaitForSeconds(0.1f);
        eHP.GetDamage(Mathf.Max(1, (int)(plrStat.damage * 0.25f)));
        yield return new WaitForSeconds(0.1f);
        eHP.GetDamage(Mathf.Max(1, (int)(plrStat.damage * 0.25f)));
        yield return new WaitForSeconds(0.1f);
        eHP.GetDamage(Mathf.Max(1, (int)(plrStat.damage * 0.25f)));
        yield return new WaitForSeconds(0.1f);
        eHP.GetDamage(Mathf.Max(1, (int)(plrStat.damage * 0.25f)));
        shake.StartShake();
        Destroy(gameObject);
    }
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "Player")
        {
            if (used) return;
            if (isUlt != null)
            {
                used = true;
                Instantiate(isUlt, isUlt.transform.position, Quaternion.identity);
                StartCoroutine(Ultimate());
                return;
            }
            
            GameObject.FindWithTag("CombatSpawn").GetComponent<CombatSpawn>().DoDam();

            GameObject.FindWithTag("Enemy").GetComponent<EnemyHP>()
                .GetDamage(Random.Range(Mathf.Max(1, plrStat.damage - 2), plrStat.damage + 1));
            shake.StartShake();

            Destroy(gameObject);
        }
    }
}

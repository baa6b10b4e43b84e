/*
 * Once StartCombat is called, spawns orbs at random points inside the camera view in an endless
 * loop, waiting a random time from PlayerStats.spawnSpeed to three seconds more between spawns.
 * DoDam counts hits, and after four hits the next spawn is the ultimate orb and the count resets.
 * Update eases the ultimate slider toward the hit count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CombatSpawn : MonoBehaviour
{
    [SerializeField] private GameObject orb;
    [SerializeField] private GameObject ultOrb;
    [SerializeField] private PlayerStats plrStat;
    [SerializeField] private Slider ultSli;
    private int timeHit;
    private Camera mainCam;
    void Start()
    {
        mainCam = Camera.main;

    }

    void Update()
    {
        ultSli.value = Mathf.Lerp(ultSli.value, timeHit, Time.deltaTime); 
    }

    public void StartCombat()
    {
        StartCoroutine(SpawnOrb());
    }

    public void DoDam()
    {
        timeHit++;
    }

    IEnumerator SpawnOrb()
    {
        yield return new WaitForSeconds(Random.Range(plrStat.spawnSpeed, plrStat.spawnSpeed + 3));
        
        Rect screenWorldRect = GetScreenWorldRect();
        
        if (timeHit >= 4)
        {
            timeHit = 0;
            Instantiate(ultOrb, new Vector2(Random.Range(screenWorldRect.xMin, screenWorldRect.xMax), Random.Range(screenWorldRect.yMin, screenWorldRect.yMax)), Quaternion.identity);
        }
        else
        {
            Instantiate(orb, new Vector2(Random.Range(screenWorldRect.xMin, screenWorldRect.xMax), Random.Range(screenWorldRect.yMin, screenWorldRect.yMax)), Quaternion.identity);
        }
        
        // Each run starts the next before ending, so calling StartCombat twice runs two spawn
        // loops.
        StartCoroutine(SpawnOrb());
    }

    private Rect GetScreenWorldRect()
    {
        // Viewport corners (0,0) and (1,1) give the view's bottom-left and top-right in world
        // space.
        Vector3 camPos = mainCam.ViewportToWorldPoint(new Vector3(0, 0, mainCam.nearClipPlane));
        Vector3 camPos1 = mainCam.ViewportToWorldPoint(new Vector3(1, 1, mainCam.nearClipPlane));
        
        float width = camPos1.x - camPos.x;
        float height = camPos1.y - camPos.y;

        return new Rect(camPos.x, camPos.y, width, height);
    }
}

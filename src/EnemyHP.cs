/*
 * Tracks an enemy's hit points, shows them on a slider and a text every frame, and plays the hit
 * feedback. GetDamage lowers hp, starts the GetHit effect and spawns a damage number. At zero it
 * stops the EnemySequence attacks at once, and GetHit later plays the world timeline and destroys
 * the enemy. Start must run before any hit, because it caches the renderers and colours that
 * GetHit restores.
 */
using System.Collections;
using System.Collections.Generic;
using Terresquall;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EnemyHP : MonoBehaviour
{
    [SerializeField] private GameObject enemyArt;
    [SerializeField] private Slider hpBar;
    [SerializeField] private int hp = 5;

    [SerializeField] private Color hitColor;
    [SerializeField] private AudioSource hitSound;
    [SerializeField] private AudioClip deadSound;
    [SerializeField] private ParticleSystem hitPar;

    [SerializeField] private GameObject hitInd;
    [SerializeField] private TMP_Text hpText;

    private Color[] originalColors;
    private SpriteRenderer[] renderers;

    GameObject world;
    GameObject player;
    private void Start()
    {
        // The serialized hp is the maximum, so a value of 5 shows as 5/5 at start.
        hpBar.maxValue = hp;
        hpBar.value = hp;


        renderers = enemyArt.GetComponentsInChildren<SpriteRenderer>();
        originalColors = new Color[renderers.Length];

        for (int i = 0; i < renderers.Length; i++)
            originalColors[i] = renderers[i].color;

        world = GameObject.FindWithTag("World");
        player = GameObject.FindWithTag("Player");
    }
    private void Update()
    {
        hpBar.value = hp;
        hpText.text = hp + "/" + hpBar.maxValue;

    }
    IEnumerator GetHit() { //히트 이펙트 나오는 애
        Instantiate(hitPar, transform.position, Quaternion.identity);
        hitSound.Play();

        foreach (SpriteRenderer renderer in renderers)
        {                 //히트 색으로 변경
            renderer.color = hitColor;
        }
        // WaitForSeconds runs on scaled time, so at 0.1 scale the 0.01 s wait lasts about 0.1 s of
        // real time as a hit pause.
        Time.timeScale = 0.1f;
        yield return new WaitForSeconds(0.01f);
        for (int i = 0; i < renderers.Length; i++)
        {                 //스프라이트렌더러 컬러 초기화
            renderers[i].color = originalColors[i];
        }
        Time.timeScale = 1f;

        yield return new WaitForSeconds(0.5f);
        // Checked only after the 0.5 s wait, so the killing hit still shows its flash before the
        // enemy is removed.
        if (hp <= 0) {      //체력 0이면 제거


            // Played from its own object, so destroying this one doesn't cut the clip short.
            AudioSource.PlayClipAtPoint(deadSound, transform.position);
            world.GetComponent<PlayableDirector>().Play();
            // A later hit's GetHit dies with this object before it can restore the time scale.
            Time.timeScale = 1f;
            Destroy(gameObject);
        }
    }

    public void GetDamage(int dmg) { //딜 입은 만큼 HP 깎음
        hp -= dmg;
        StartCoroutine(GetHit());
        GameObject ind = Instantiate(hitInd, transform.position, Quaternion.identity);
        // The indicator's first child holds the text, so a 2 damage hit shows "-2".
        ind.transform.GetChild(0).GetComponent<TMP_Text>().text = "-" + dmg;
        // Clamped so the display never shows a negative value such as -1/5.
        if (hp <= 0) {
            hp = 0;
            gameObject.GetComponent<EnemySequence>().enabled = false;
            gameObject.GetComponent<EnemySequence>().StopAllCoroutines();
        }
    }
}

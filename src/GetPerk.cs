using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

/// <summary>
/// Pickup that gives one random perk on first player contact and then marks itself as used.
/// </summary>
public class GetPerk : MonoBehaviour
{
    [SerializeField] private PlayableDirector anim; //기뻐쓰

    [SerializeField] private List<Perk> perks; //여러 퍽 획득 가능

    [SerializeField] private TMP_Text itemName; //퍽 이름 출력기
    [SerializeField] private SpriteRenderer art; //기뻐쓰 아이콘
    [SerializeField] private Color usedCol; //사용한 후 색 추가
    [SerializeField] private AudioSource gainSound; //씽 이펙트
    /// <summary>
    /// Guards against repeat triggers while the player stays inside or re-enters.
    /// </summary>
    private bool picked = false;
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "Player" && !picked) //플레이어 닿으면 받았다는 것
        {
            art.color = usedCol;
            picked = true;
            anim.Play(); //보상 획득 연출
            gainSound.Play();
            // Range with int arguments excludes the max, so every index 0..Count-1 can be chosen.
            // An empty list gives no valid index.
            int rnd = UnityEngine.Random.Range(0, perks.Count); //랜덤으로 퍽 지급
            PlayerInventory.Inv.AddPerk(perks[rnd]); //퍽 인벤에 추가
            itemName.text = "You Got " + perks[rnd].perkName + "!";
        }
    }
}

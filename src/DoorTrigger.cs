/*
 * When the player enters this trigger, it either loads the scene at build index loadScene or, when
 * that is 0, waits a second, rebuilds the floor through LevelGenStepSys and resets ShadowClear.
 * Player grid movement is switched off in the meantime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DoorTrigger : MonoBehaviour
{
    GameObject plr;
    [SerializeField] private int loadScene;
    private void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag("Player")) { //플레이어 태그 달린 애만 통과

            if (loadScene != 0) { //받아온 씬인덱스 0이 아니면 로드할 씬 존재한다 판정
                SceneManager.LoadScene(loadScene);
            }
            else {
                StartCoroutine(NewFloor());
            }
            // Kept so NewFloor can switch grid movement back on after the floor is rebuilt.
            plr = other.gameObject;
            plr.GetComponent<PlayerGridSystem>().enabled = false;
        }
    }
    IEnumerator NewFloor() {
        yield return new WaitForSeconds(1f);
        GameObject.FindWithTag("LevelGen").GetComponent<LevelGenStepSys>().RegenerateFloor();
        plr.GetComponent<PlayerGridSystem>().enabled = true;
        yield return new WaitForSeconds(0.1f);
        ShadowClear.Ins.Init();
        Destroy(gameObject);
    }
}

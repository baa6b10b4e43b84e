/*
 * Loads the scene at build index sceneToLoad as soon as this object starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeScene : MonoBehaviour
{
    [SerializeField] private int sceneToLoad;

    private void Start()
    {
        SceneManager.LoadScene(sceneToLoad);
    }
}

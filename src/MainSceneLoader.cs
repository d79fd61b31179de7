using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Waits loadAfter seconds, then loads the "Main" scene in the background.
/// </summary>
public class MainSceneLoader : MonoBehaviour
{
    public float loadAfter;
    public GameObject[] runningPoliticians;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        yield return new WaitForSeconds(loadAfter);
        // The scene name must match an entry in the build settings or the load fails.
        SceneManager.LoadSceneAsync("Main");
    }
}

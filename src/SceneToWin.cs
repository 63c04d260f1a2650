/*
 * Loads sceneName when a collider tagged Player enters this object's trigger.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneToWin : MonoBehaviour
{
    public string sceneName = "Win";
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}

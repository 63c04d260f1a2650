/*
 * Keeps the first GameManager as Instance and destroys the game object of any later one; on Start
 * it activates the music and crowd objects.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    

    public GameObject MusicManager;
    public GameObject CrowdManager;
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }
    

    private void Start()
    {
        MusicManager.SetActive(true);
        CrowdManager.SetActive(true);
    }
    
}

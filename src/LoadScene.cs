/*
 * Public scene-switch and quit handlers for UI buttons; each named scene must be in the build
 * settings for LoadScene to find it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadScene : MonoBehaviour
{
    public void LoadHomeMenu()
    {
        SceneManager.LoadScene("StartMenu");
    }
    
    public void ToLevel1()
    {
        SceneManager.LoadScene("Level1");
    }
    
    public void ToLevel2()
    {
        SceneManager.LoadScene("Level2");
    }
    
    public void ToCredits()
    {
        SceneManager.LoadScene("Credits");
    }

    public void Exit()
    {
        Application.Quit();
    }
    
}

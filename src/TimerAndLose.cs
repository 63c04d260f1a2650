/*
 * Counts down from startTime each frame and shows whole seconds in clockText. It fires
 * OnIntervalTick every intervalTime seconds, and at zero clamps the time and loads the Lose scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class TimerAndLose : MonoBehaviour
{
    [Header("Timer Settings")]
    public float startTime = 12f;
    public float intervalTime = 10f;

    private float currentTime;
    private int timeNoMiliSeconds;
    private float intervalTimer;

    public TMP_Text clockText;
    

    void Start()
    {
        currentTime = startTime;
        intervalTimer = intervalTime;
    }

    void Update()
    {
        // Once time reaches zero, Update stops early, so the scene load fires only once and the
        // display stays at 0.
        if (currentTime <= 0)
            return;

        currentTime -= Time.deltaTime;
        intervalTimer -= Time.deltaTime;

        if (intervalTimer <= 0)
        {
            OnIntervalTick();
            // The interval restarts at its full length rather than carrying over the overshoot;
            // with 12 and 10, one tick comes about 10 s in.
            intervalTimer = intervalTime;
        }

        if (currentTime <= 0)
        {
            currentTime = 0;
            OnTimerFinished();
        }
        
        // The cast truncates toward zero, so 11.7 seconds shows as 11.
        timeNoMiliSeconds = (int)currentTime;
        clockText.text = timeNoMiliSeconds.ToString();
    }

    void OnTimerFinished()
    {
        Debug.Log("⏰ Time's up!");
        SceneManager.LoadScene("Lose");
    }

    void OnIntervalTick()
    {
        Debug.Log("🔁 Interval tick!");
    }
}

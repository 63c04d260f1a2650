/*
 * On a right click, finds the collider under the mouse. If it belongs to a stuck fruit, it spawns
 * SplatterEffect there, plays the clip and destroys the fruit.
 */
using UnityEngine;

public class RightClickDelete : MonoBehaviour
{
    private Camera cam;
    public AudioClip clip;
    private AudioSource source;
    public GameObject SplatterEffect;

    void Awake()
    {
        source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
    }
    void Start()
    {
        cam = Camera.main;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(1))
        {
            TryDeleteFruit();
        }
    }

    void TryDeleteFruit()
    {
        Vector2 mouseWorldPos = cam.ScreenToWorldPoint(Input.mousePosition);
        RaycastHit2D hit = Physics2D.Raycast(mouseWorldPos, Vector2.zero);

        // Only fruits that have already stuck are matched; flying or held fruits keep the Fruit
        // tag and are ignored.
        if (hit.collider != null && hit.collider.CompareTag("StickingFruit"))
        {
            Instantiate(SplatterEffect, hit.collider.transform.position, Quaternion.identity);
            source.Play();
            Destroy(hit.collider.gameObject);
        }
    }
}

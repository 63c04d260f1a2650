/*
 * On a left click, finds the collider under the mouse. If it is tagged 67 and an Animator is
 * assigned, it restarts the clip and plays 67Anim from its beginning.
 */
using UnityEngine;

public class PressOn67 : MonoBehaviour
{
    [SerializeField] private Animator animator;
    private Camera cam;
    public AudioClip clip;
    private AudioSource source;

    void Start()
    {
        cam = Camera.main;
        source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Play67();
        }
    }

    void Play67()
    {
        Vector2 mouseWorldPos = cam.ScreenToWorldPoint(Input.mousePosition);
        // A zero-direction raycast returns a collider that overlaps the cursor point itself.
        RaycastHit2D hit = Physics2D.Raycast(mouseWorldPos, Vector2.zero);

        if (hit.collider != null && hit.collider.CompareTag("67"))
        {
            Debug.Log("Hai 67 hihi");         
            if (animator != null)
            {
                source.Play();
                // Layer 0 and normalized time 0 restart the state from its start on every click,
                // even mid-animation.
                animator.Play("67Anim", 0 ,0f);
            }
        }
    }
}

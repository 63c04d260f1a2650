/*
 * Handles a throwable fruit in three phases. PickUp takes it out of physics and parents it to a
 * hold point. Throw unparents it and applies an impulse one physics step later. A hit on ground or
 * on another stuck fruit plays a random clip from Resources/Sticky, removes its Rigidbody2D and
 * retags it so it stays in place.
 */
using System.Collections;
using UnityEngine;

public class Fruit : MonoBehaviour
{
    private Rigidbody2D rb;
    private Collider2D col;
    private bool isStuck;

    private AudioSource source;
    private AudioClip[] clips;

    void Awake()
    {
        source = gameObject.AddComponent<AudioSource>();
        // Loaded for each fruit; if the folder holds no clips, the Length check in
        // OnCollisionEnter2D keeps landing silent.
        clips = Resources.LoadAll<AudioClip>("Sticky");
        rb = GetComponent<Rigidbody2D>();
        col = GetComponent<Collider2D>();
        
    }

    // ==============================
    // PICKUP
    // ==============================
    public void PickUp(Transform holdPoint)
    {
        isStuck = false;

        rb.bodyType = RigidbodyType2D.Kinematic;
        rb.simulated = false;

        rb.linearVelocity = Vector2.zero;
        rb.angularVelocity = 0f;

        // With the collider off, the held fruit is left out of overlap queries and collisions
        // while it rides the hold point.
        col.enabled = false;

        transform.SetParent(holdPoint);
        transform.localPosition = Vector3.zero;
    }

    // ==============================
    // THROW
    // ==============================
    public void Throw(Vector2 force)
    {
        transform.SetParent(null);

        col.enabled = true;
        rb.simulated = true;

        StartCoroutine(DelayedThrow(force));
    }

    IEnumerator DelayedThrow(Vector2 force)
    {
        yield return new WaitForFixedUpdate();

        // The switch to Dynamic waits for the next physics step; both velocities are zeroed so
        // only the given impulse sets the flight.
        rb.bodyType = RigidbodyType2D.Dynamic;

        rb.linearVelocity = Vector2.zero;
        rb.angularVelocity = 0f;

        rb.AddForce(force, ForceMode2D.Impulse);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.CompareTag("Ground") || collision.collider.CompareTag("StickingFruit"))
        {
            if (clips.Length > 0)
            {
                source.PlayOneShot(clips[Random.Range(0, clips.Length)]);
            }
            
            
            // Without a Rigidbody2D the fruit stays fixed where it hit, so later fruits can land
            // on it.
            Destroy(GetComponent<Rigidbody2D>());
            // The new tag drops it from Player's pickup search, which wants Fruit, and lets Player
            // treat it as ground and RightClickDelete remove it.
            gameObject.tag = "StickingFruit";
            Debug.Log("Hallo ich lebe");
        }
       
    }

}

/*
 * Drives a 2D platform character. Update samples horizontal input, jump presses, E and the left
 * mouse button, while FixedUpdate turns them into facing, ground detection, horizontal velocity
 * and buffered jumps on the Rigidbody2D. E hands a nearby Fruit the hold point, and releasing the
 * mouse passes an aimed, charged impulse to Fruit.Throw. isHolding, set at pickup and cleared at
 * throw, selects the plain or arms variant of each animation.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

[RequireComponent(typeof(Rigidbody2D), typeof(CapsuleCollider2D))]
public class Player : MonoBehaviour
{
    [Header("Movement")]
    public float moveSpeed = 6f;
    public float jumpForce = 12f;
    public float airControl = 0.8f;

    [Header("Jump Feel")]
    public float coyoteTime = 0.1f;
    public float jumpBufferTime = 0.1f;

    [Header("Ground Check")]
    public Transform groundCheck;
    public float groundCheckRadius = 0.15f;
    public LayerMask groundMask;

    [Header("Throwing")]
    public float maxThrowForce = 15f;
    public float chargeSpeed = 10f;

    public Transform fruitHoldPoint;

    private Rigidbody2D rb;
    private Camera cam;
    private Fruit heldFruit;
    private float throwCharge;

    private float moveInput;
    private bool jumpPressed;
    private float coyoteTimer;
    private float jumpBufferTimer;
    private bool isGrounded;
    private bool isHolding;

    [SerializeField] private Animator animator;
    
    public AudioClip clip;
    public AudioClip pickUp;
    
    private AudioSource source;

    private string currentAnim;
    
    
    void Awake()
    {
        source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
    }


    
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        cam = Camera.main;
        rb.freezeRotation = true;
    }

    /// <summary>
    /// Skips the Animator call when the same state was requested last, since movement and ground
    /// checks ask for an animation every fixed step.
    /// </summary>
    private void PlayAnim(string anim)
    {
        if (currentAnim == anim) return;

        animator.Play(anim);
        currentAnim = anim;
    }
    void Update()
    {
        moveInput = Input.GetAxisRaw("Horizontal");
        
        // Stored as a countdown rather than a flag, so a press made shortly before landing still
        // jumps once FixedUpdate sees ground.
        if (Input.GetButtonDown("Jump"))
        {
            jumpBufferTimer = jumpBufferTime;
        }


        PickupFruit();    
        AimAndThrow();
    }

    void FixedUpdate()
    {
        if (moveInput != 0)
        {
            // Scaling X by the input sign mirrors the sprite and its children, fruitHoldPoint
            // included; with no input the last facing stays.
            transform.localScale = new Vector3(Mathf.Sign(moveInput), 1f, 1f);
        }
        // CheckGrounded runs first so movement and jump use this step's ground state, and only one
        // of its in-air animation and HandleMovement's ground animations applies in a step.
        CheckGrounded();
        HandleMovement();
        HandleJump();

    }

    void HandleMovement()
    {
        float targetSpeed = moveInput * moveSpeed;
        // A grounded control of 1 sets X velocity straight to the target; in the air Lerp covers
        // airControl of the gap each step, e.g. from 0 toward 6: 4.8, then 5.76.
        float control = isGrounded ? 1f : airControl;

        rb.linearVelocity = new Vector2(
            Mathf.Lerp(rb.linearVelocity.x, targetSpeed, control),
            rb.linearVelocity.y
        );
        if (isGrounded)
        {
            if (Mathf.Abs(moveInput) > 0.01f)
            {
                if (isHolding)
                    PlayAnim("WalkArmsAnim");
                else
                    PlayAnim("WalkAnimation");
            }
            else
            {
                if (isHolding)
                    PlayAnim("IdleArmsAnim");
                else
                    PlayAnim("IdleAnimation");
            }
        }
    }

    void HandleJump()
    {
        
        // Coyote time: the timer refills while grounded and drains after leaving, so with a 0.02 s
        // fixed step and coyoteTime 0.1, a buffered press still jumps for about five steps after
        // walking off an edge.
        if (isGrounded)
            coyoteTimer = coyoteTime;
        else
            coyoteTimer -= Time.fixedDeltaTime;
        jumpBufferTimer -= Time.fixedDeltaTime;

        if (jumpBufferTimer > 0 && coyoteTimer > 0)
        {
            rb.linearVelocity = new Vector2(rb.linearVelocity.x, jumpForce);
            
            // Clearing both timers stops the same press from firing a second jump on the next step
            // while ground is still detected.
            jumpBufferTimer = 0;
            coyoteTimer = 0;
        }
    }

    void CheckGrounded()
    {
        isGrounded = false;

        // No layer mask is passed, so every collider in the circle comes back and ground is
        // decided by tag alone.
        Collider2D[] hits = Physics2D.OverlapCircleAll(
            groundCheck.position,
            groundCheckRadius
        );
        
        foreach (var hit in hits)
        {
            if (hit.CompareTag("Ground") || hit.CompareTag("StartArea") || hit.CompareTag("StickingFruit"))
            {
                isGrounded = true;
                break;
            }
        }
        if (!isGrounded)
        {
            if (isHolding)
                PlayAnim("InAirArmsAnim");
            else
                PlayAnim("InAirAnim");
        }

    }

    void PickupFruit()
    {
        if (Input.GetKeyDown(KeyCode.E) && heldFruit == null)
        {
            // The first collider tagged Fruit within 1 unit; the player's own capsule is in range too.
            Collider2D fruit = System.Array.Find(Physics2D.OverlapCircleAll(
                transform.position,
                1f
            ), hit => hit.CompareTag("Fruit"));

            // isHolding switches every later animation to its arms variant until the throw.
            if (fruit)
            {
                isHolding = true;
                source.PlayOneShot(pickUp);
                heldFruit = fruit.GetComponent<Fruit>();
                heldFruit.PickUp(fruitHoldPoint);
            }
        }
    }

    void AimAndThrow()
    {
        // Aiming and charging happen only while a fruit is held.
        if (heldFruit == null) return;

        Vector2 mouseWorldPos = cam.ScreenToWorldPoint(Input.mousePosition);

// Calculate direction from hold point to mouse
        Vector2 aimDir = (mouseWorldPos - (Vector2)fruitHoldPoint.position).normalized;


        

        // Charge restarts on each press and grows by chargeSpeed per second up to maxThrowForce:
        // with 10 and 15, holding 0.5 s gives 5, and the cap comes after 1.5 s.
        if (Input.GetMouseButtonDown(0))
        {
            throwCharge = 0f;
        }

        if (Input.GetMouseButton(0))
        {
            throwCharge += Time.deltaTime * chargeSpeed;
            throwCharge = Mathf.Clamp(throwCharge, 0, maxThrowForce);
        }
        

        if (Input.GetMouseButtonUp(0))
        {
            isHolding = false;
            source.PlayOneShot(clip);
            // aimDir has unit length, so throwCharge alone sets the impulse size; clearing
            // heldFruit afterwards allows a new pickup.
            heldFruit.Throw(aimDir * throwCharge);
            heldFruit = null;
        }
    }
    
    private void OnDrawGizmosSelected()
    {
        if (groundCheck == null) return;

        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(
            groundCheck.position,
            groundCheckRadius
        );
    }
}

/*
 * Player controller with four paper forms, each with its own collider, rigidbody settings and
 * per-frame movement. Number keys switch form through the TransformInto methods: each one skips a
 * repeat of the current form, then plays a sound, swaps colliders and sets mass, gravity, drag and
 * constraints. Update then runs the current form's movement. Walking and boat modes share the
 * m_grounded flag and a short downward raycast for landing, while triggers handle exits, water and
 * flames. Kill destroys the player and has the level manager reload the current level.
 */
using UnityEngine;

public class PaperguyLogic : MonoBehaviour {

    /// <summary>
    /// WHATEVS is the starting value, so the first TransformIntoBipedal call in Start isn't skipped
    /// by its same-form check.
    /// </summary>
    public enum Papermode
    {
        Bipedal = 0,
        Plane,
        Parachute,
        Boat,
        WHATEVS
    }

    private Rigidbody2D m_rigidBody;

    /// <summary>
    /// Working copy of the rigidbody velocity: read at the start of each mode update, edited, then
    /// written back.
    /// </summary>
    private Vector2 m_velocity;

    public Collider2D BipedalCollision;
    public Collider2D PlaneCollision;
    public Collider2D ParachuteCollision;
    public Collider2D BoatCollision;

    public GameObject FormChangePrefab;

    /// <summary>
    /// Extra downward speed for the plane. It builds while the nose is level or climbing and decays
    /// while diving.
    /// </summary>
    private float m_planeFall;
    private float m_planeFallVelocity;
    private bool m_grounded;
    /// <summary>
    /// Set each physics step while the boat touches water and cleared on leaving it. It alone gates
    /// boat jumps.
    /// </summary>
    private bool m_boatGrounded;
    private float m_walkVelocity;
    /// <summary>
    /// Seconds left in which a jump is still allowed after walking off a ledge.
    /// </summary>
    private float m_coyoteTime;

    private Animator m_animator;
    private SpriteRenderer m_spriteRenderer;

    public Papermode CurrentPapermode;

	private void Start () {
        m_coyoteTime = 0.0f;
        m_rigidBody = GetComponent<Rigidbody2D>();
        m_animator = GetComponent<Animator>();
        m_spriteRenderer = GetComponent<SpriteRenderer>();
        m_grounded = false;
        // Starting from WHATEVS makes TransformIntoBipedal run in full, setting colliders and
        // rigidbody and spawning the form-change effect.
        CurrentPapermode = Papermode.WHATEVS;
        TransformIntoBipedal();
	}

    private void OnTriggerEnter2D(Collider2D _collider)
    {
        var exit = _collider.GetComponent<Exit>();
        if (exit != null)
        {
            AudioPlayah.Instance.PlayClip(AudioPlayah.Instance.ExitSound);
            exit.EndLevel();
        }

        var water = _collider.GetComponent<WaterLogic>();
        // Waterfall water kills on entry; ordinary water is checked each physics step in
        // OnTriggerStay2D.
        if (water != null && water.IsWaterfallargh)
        {
            Kill();
        }

        var flame = _collider.GetComponent<FlameLogic>();
        if (flame != null)
        {
            Kill();
        }
    }

    private void OnTriggerExit2D(Collider2D _collider)
    {
        var water = _collider.GetComponent<WaterLogic>();
        if (water != null)
        {
            m_boatGrounded = false;
        }
    }

    private void OnTriggerStay2D(Collider2D _collider)
    {
        var water = _collider.GetComponent<WaterLogic>();
        if (water != null)
        {
            // The boat floats: it is snapped up to the water object's y if below it, and pushed
            // upward every physics step while touching.
            if (CurrentPapermode == Papermode.Boat)
            {
                m_boatGrounded = true;
                float waterHeight = _collider.transform.position.y;
                if (transform.position.y < waterHeight)
                {
                    transform.position = new Vector3(transform.position.x, waterHeight, transform.position.z);
                }

                m_rigidBody.AddForce(Vector2.up * 10.0f);
            }
            else
            {
                // Other forms die once their pivot sinks below the water object's y plus 0.25, so
                // skimming the surface is survivable.
                if (transform.position.y < (_collider.transform.position.y + 0.25f))
                {
                    Kill();
                }
            }
        }
    }

	private void Update () {
        // Only one form key is handled per frame, and 3 is checked first, so pressing several at
        // once picks the plane.
        if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
        {
            TransformIntoPlane();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
        {
            TransformIntoBipedal();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
        {
            TransformIntoParachute();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
        {
            TransformIntoShip();
        }

        // WHATEVS has no update; it only exists before Start's first transform.
        switch (CurrentPapermode)
        {
            case Papermode.Bipedal:
                UpdateBipedal();
                break;
            case Papermode.Plane:
                UpdatePlane();
                break;
            case Papermode.Parachute:
                UpdateParachute();
                break;
            case Papermode.Boat:
                UpdateBoat();
                break;
        }
	}

    private void UpdateBipedal()
    {
        // Starts from the physics velocity, so gravity and collisions from the last step carry
        // over.
        m_velocity = m_rigidBody.velocity;
        float velocity = m_velocity.x;
        // Update our collision detection / velocitization / we need to deliniate between
        // grounded and airborne etc so we know when to STOP KILLING FOLKS DUE TO SHITTY PHYSICS.
        Vector2 hitPoint = Vector2.zero;
        var isGrounded = IsGrounded(ref hitPoint);
        // Landing only counts while falling or still. The body is snapped 0.05 above the hit point
        // and vertical speed is zeroed, so a rising jump past a ledge isn't caught.
        if (!m_grounded && isGrounded && m_velocity.y <= 0.0f)
        {
            transform.position = new Vector3(transform.position.x, hitPoint.y + 0.05f, transform.position.z);
            m_grounded = true;
            m_velocity.y = 0.0f;
            //freeze y velocity
            AudioPlayah.Instance.PlayClip(AudioPlayah.Instance.LandSound);
        }
        else if (m_grounded && !isGrounded)
        {
            // Walking off an edge grants 0.25 s of coyote time.
            m_grounded = false;
            m_coyoteTime = 0.25f;
        }

        if (m_grounded)
        {
            // While grounded, y is frozen so the body rests on the ground; in the air only
            // rotation is frozen.
            m_rigidBody.constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
        }
        else
        {
            m_rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
        }


        // How do we maintain input???
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            // Holding an arrow adds 10 units/s per second. At 60 fps that is about 0.17 per frame,
            // so reaching the 4 cap from rest takes roughly 24 frames.
            velocity -= 10.0f * Time.smoothDeltaTime;
            m_spriteRenderer.flipX = true;
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            velocity += 10.0f * Time.smoothDeltaTime;
            m_spriteRenderer.flipX = false;
        }
        else if (m_grounded)
        {
            // Smooth out the velocity to a halt nicely
            velocity = Mathf.SmoothDamp(velocity, 0.0f, ref m_walkVelocity, 0.1f);
        }

        // Clamp so you dont float around freaking out lmfao
        if (Mathf.Abs(velocity) < 0.1f)
        {
            velocity = 0.0f;
        }

        velocity = Mathf.Clamp(velocity, -4.0f, 4.0f);

        // How about jumping??
        if (m_grounded || m_coyoteTime > 0.0f)
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                m_rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
                transform.position += Vector3.up * 0.05f;
                m_grounded = false;
                m_velocity.y = 7.0f;
                m_coyoteTime = 0.0f;
                AudioPlayah.Instance.PlayClip(AudioPlayah.Instance.JumpSound);
            }
        }

        // Counts down with frame time and may dip slightly below zero, which still reads as
        // expired.
        if (m_coyoteTime > 0.0f)
        {
            m_coyoteTime -= Time.deltaTime;
        }

        m_velocity.x = velocity;

        // Animator state 1 while moving horizontally, 0 when stopped.
        m_animator.SetInteger("Animation", m_velocity.x != 0.0f ? 1 : 0);
        m_rigidBody.velocity = m_velocity;
        m_rigidBody.mass = 1.0f;
    }

    private void TransformIntoBipedal()
    {
        // Same-form presses are ignored, so no repeat sound, effect or physics reset.
        if (CurrentPapermode == Papermode.Bipedal)
        {
            return;
        }

        AudioPlayah.Instance.PlayClip(AudioPlayah.Instance.TransformSound);

        CurrentPapermode = Papermode.Bipedal;

        RefreshColliders();

        transform.rotation = Quaternion.identity;
        m_rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
        m_rigidBody.mass = 1.0f;
        m_rigidBody.gravityScale = 2.0f;
        m_rigidBody.drag = 0.0f;
        // Switching to walking boosts speed by a quarter; for example, a plane moving at (8, -2)
        // carries on at (10, -2.5).
        m_rigidBody.velocity *= 1.25f;

        m_spriteRenderer.flipY = false;
        // Faces the way the body is moving after the boost.
        m_spriteRenderer.flipX = m_rigidBody.velocity.x < 0.0f;

        Instantiate(FormChangePrefab, transform.position + Vector3.up * 0.5f, Quaternion.identity);
    }

    private void TransformIntoPlane()
    {
        if (CurrentPapermode == Papermode.Plane)
        {
            return;
        }

        AudioPlayah.Instance.PlayClip(AudioPlayah.Instance.TransformSound);

        CurrentPapermode = Papermode.Plane;

        RefreshColliders();

        m_velocity = m_rigidBody.velocity;

        // The nose follows the current velocity; for example, (3, 3) gives 45 degrees. With no
        // horizontal speed it points the way the sprite faced.
        float angle = m_spriteRenderer.flipX ? 180.0f : 0.0f;

        if (m_velocity.x != 0.0f)
        {
            angle = Mathf.Atan2(m_velocity.y, m_velocity.x) * Mathf.Rad2Deg;
        }

        transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);

        m_planeFall = 0.0f;
        m_planeFallVelocity = 0.0f;
        m_grounded = false;

        transform.position += Vector3.up * 0.5f;

        Instantiate(FormChangePrefab, transform.position, Quaternion.identity);

        m_rigidBody.mass = 1.0f;
        m_rigidBody.gravityScale = 1.0f;
        m_rigidBody.drag = 0.5f;

        // Rotation is unfrozen because the plane steers by angular velocity.
        m_rigidBody.constraints = RigidbodyConstraints2D.None;
    }

    private void TransformIntoParachute()
    {
        if (CurrentPapermode == Papermode.Parachute)
        {
            return;
        }

        AudioPlayah.Instance.PlayClip(AudioPlayah.Instance.TransformSound);
        CurrentPapermode = Papermode.Parachute;
        RefreshColliders();

        // The animator state is set once here, since the parachute update never changes it.
        m_animator.SetInteger("Animation", 3);

        transform.rotation = Quaternion.identity;

        transform.position += Vector3.up * 0.5f;
        m_grounded = false;

        Instantiate(FormChangePrefab, transform.position, Quaternion.identity);

        // A light body with a quarter gravity and some drag gives a slow drift.
        m_rigidBody.mass = 0.4f;
        m_rigidBody.gravityScale = 0.25f;
        m_rigidBody.drag = 0.5f;

        m_rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
    }

    private void TransformIntoShip()
    {
        if (CurrentPapermode == Papermode.Boat)
        {
            return;
        }

        AudioPlayah.Instance.PlayClip(AudioPlayah.Instance.TransformSound);
        CurrentPapermode = Papermode.Boat;
        RefreshColliders();

        Instantiate(FormChangePrefab, transform.position, Quaternion.identity);

        m_animator.SetInteger("Animation", 4);

        transform.rotation = Quaternion.identity;

        m_rigidBody.mass = 1.0f;
        m_rigidBody.gravityScale = 1.0f;
        m_rigidBody.drag = 0.5f;

        m_rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
    }

    private void UpdateBoat()
    {
        m_velocity = m_rigidBody.velocity;
        m_animator.SetInteger("Animation", 4);

        float velocity = m_velocity.x;

        // Update our collision detection / velocitization / we need to deliniate between
        // grounded and airborne etc so we know when to STOP KILLING FOLKS DUE TO SHITTY PHYSICS.
        Vector2 hitPoint = Vector2.zero;
        var isGrounded = IsGrounded(ref hitPoint);
        // Boat landing mirrors walking: snap above the hit point, zero vertical speed and play the
        // landing sound.
        if (!m_grounded && isGrounded && m_velocity.y <= 0.0f)
        {
            transform.position = new Vector3(transform.position.x, hitPoint.y + 0.05f, transform.position.z);
            m_grounded = true;
            m_velocity.y = 0.0f;
            AudioPlayah.Instance.PlayClip(AudioPlayah.Instance.LandSound);
        }
        else if (m_grounded && !isGrounded)
        {
            m_grounded = false;
        }

        // Steering works only off solid ground. On land the boat is held still, while in water
        // with no key it eases to a halt.
        if (!m_grounded)
        {
            // How do we maintain input???
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                velocity -= 10.0f * Time.smoothDeltaTime;
                m_spriteRenderer.flipX = true;
            }
            else if (Input.GetKey(KeyCode.RightArrow))
            {
                velocity += 10.0f * Time.smoothDeltaTime;
                m_spriteRenderer.flipX = false;
            }
            else if (m_boatGrounded)
            {
                // Smooth out the velocity to a halt nicely
                velocity = Mathf.SmoothDamp(velocity, 0.0f, ref m_walkVelocity, 0.1f);
            }
        }
        else
        {
            velocity = 0.0f;
        }

        // Clamp so you dont float around freaking out lmfao
        if (Mathf.Abs(velocity) < 0.1f)
        {
            velocity = 0.0f;
        }

        velocity = Mathf.Clamp(velocity, -4.0f, 4.0f);

        // How about jumping??
        if (m_boatGrounded)
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                transform.position += Vector3.up * 0.05f;
                m_grounded = false;
                m_velocity.y = 7.0f;
                AudioPlayah.Instance.PlayClip(AudioPlayah.Instance.JumpSound);
            }
        }

        m_velocity.x = velocity;
        // No constraint change here, so the water push and gravity keep acting on y.
        m_rigidBody.velocity = m_velocity;
    }
    
    private void UpdatePlane()
    {
        m_velocity = m_rigidBody.velocity;

        // The nose's dot with down maps to 0..1: 0 pointing straight up, 0.5 level, 1 straight
        // down.
        float angle = Vector2.Dot(transform.right, Vector2.down);
        float normalizedAngle = (angle + 1.0f) / 2.0f;

        if (normalizedAngle <= 0.5f)
        {
            // Level or climbing, the extra fall builds at 5 units/s each second, so two seconds
            // level adds 10 units/s downward.
            m_planeFall += Time.smoothDeltaTime * 5.0f;
        }
        else if (normalizedAngle > 0.5f)
        {
            // Diving lets the extra fall ease back toward zero with a 0.5 s smoothing time.
            m_planeFall = Mathf.SmoothDamp(m_planeFall, 0.0f, ref m_planeFallVelocity, 0.5f);
        }

        float xAngle = Vector2.Dot(transform.right, Vector2.right);
        // Flipped vertically while the nose points left, so the rotated sprite isn't drawn upside
        // down.
        m_spriteRenderer.flipY = xAngle < 0.0f;

        m_spriteRenderer.flipX = false;

        // Airspeed comes from pitch: 2.5 climbing straight up, 7.5 level and 12.5 straight down,
        // before the fall term is added.
        float velocity = Mathf.Lerp(2.5f, 12.5f, normalizedAngle);
        m_velocity = transform.right * velocity + Vector3.down * m_planeFall;

        // Arrows turn at 300 degrees per second, and right is clockwise.
        float angVelocity = 0.0f;
        float bankSpeed = 300.0f;
        if (Input.GetKey(KeyCode.RightArrow))
        {
            angVelocity = -bankSpeed;
        }
        else if (Input.GetKey(KeyCode.LeftArrow))
        {
            angVelocity = bankSpeed;
        }

        m_rigidBody.angularVelocity = angVelocity;
        // Velocity is set outright each frame, so collisions only change it until the next Update.
        m_rigidBody.velocity = m_velocity;

        m_animator.SetInteger("Animation", 2);

        // Plane mass, gravity and drag are reapplied every frame.
        m_rigidBody.mass = 0.1f;
        m_rigidBody.gravityScale = 0.5f;
        m_rigidBody.drag = 0.5f;
    }

    private void UpdateParachute()
    {
        m_velocity = m_rigidBody.velocity;
        m_spriteRenderer.flipX = false;

        // Horizontal input nudges speed with no cap; gravity and drag from the transform do the
        // rest.
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            m_velocity.x -= 10.0f * Time.smoothDeltaTime;
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            m_velocity.x += 10.0f * Time.smoothDeltaTime;
        }

        m_rigidBody.velocity = m_velocity;
    }

    private void RefreshColliders()
    {
        // Only the collider matching the current form stays enabled, and under WHATEVS none would
        // be.
        BipedalCollision.enabled = CurrentPapermode == Papermode.Bipedal;
        PlaneCollision.enabled = CurrentPapermode == Papermode.Plane;
        ParachuteCollision.enabled = CurrentPapermode == Papermode.Parachute;
        BoatCollision.enabled = CurrentPapermode == Papermode.Boat;
    }

    private bool IsGrounded(ref Vector2 _hitPoint)
    {
        // Casts 0.2 down from 0.1 above the pivot, so the ray reaches 0.1 below it.
        RaycastHit2D[] raycastHits = Physics2D.RaycastAll(transform.position + Vector3.up * 0.1f, Vector3.down, 0.2f);
        foreach (var ray in raycastHits)
        {
            // Skips the player's own collider and those on direct children, then triggers and
            // disabled colliders. The first remaining hit in the results counts as ground.
            if (ray.collider.gameObject == this.gameObject || ray.collider.transform.parent == transform)
            {
                continue;
            }

            if (ray.collider.isTrigger)
            {
                continue;
            }

            if (!ray.collider.enabled)
            {
                continue;
            }

            _hitPoint = ray.point;

            return true;
        }

        return false;
    }

    public void Kill()
    {
        // Plays the sound and effect at the current spot, destroys the player, resets the camera,
        // then reloads the current level's prefab in place of the old one.
        AudioPlayah.Instance.PlayClip(AudioPlayah.Instance.DeathSound);
        Instantiate(FormChangePrefab, transform.position, Quaternion.identity);
        Destroy(gameObject);
        Camera.main.GetComponent<Followey>().Reset();
        FindObjectOfType<LevelManager>().Restart();
    }
}

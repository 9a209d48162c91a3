using UnityEngine;

/// <summary>
/// Input is read in Update and applied in FixedUpdate. Jump sounds use
/// GetComponent&lt;AudioSource&gt;, which these attributes do not add, so the object needs one.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Animator))]
[AddComponentMenu("Recourse/Character/Platform Controller")]
public class RC_PlatformController2D : MonoBehaviour
{
    public bool canRun = false;                     // Is the player able to run?

    [Header("Other Settings")]
    public bool mirrorAnimation = false;
    public Transform groundCheck;                    // To let the player detect the ground.
    public LayerMask whatIsGround;                   // Determines what counts as 'Ground'

    [Header("Audio Settings")]
    public AudioClip jumpSound;                     // First jump sound
    public AudioClip doubleJumpSound;

    private Animator _anim;
    private Rigidbody2D _body;
    private bool _grounded;
    private bool _crouched = false;                 // Is the player crouching?
    private bool _isRunning = false;                // Is the player running?
    private bool _facingRight = true;
    private float _horizontalMovement;              // Horizontal view
    private float _verticalMovement;                // Vertical view
    private int _airJumpsPerformed;
    private float _groundRadius = 0.05f;
    /// <summary>
    /// Force of the previous air jump; reset to jumpForce whenever grounded.
    /// </summary>
    private float _lastJumpForce;

    [Header("Movement Settings")]                   
    public bool canCrouch = true;                   // Is the player able to crouch?
    public bool canJump = true;                     // Is the player able to jump?

    public bool canFall = true;

    public float crouchSpeed = 1.5f;                // How fast the player crouches.
    public float walkSpeed = 5.00f;                 // How fast the player walks.
    public float runSpeed = 7.0f;                   // How fast the player runs.
    public float acceleration = 5.0f;                

    [Header("Jump Settings")]
    public InAirMovementType airMovement = InAirMovementType.AppliedForce;

    public float jumpForce = 549.0f;                // How hard the player can jump off the ground.
    public float jumpBoost = 680;                   // How hard the player can jump off the ground when crouched.

    public int airJumpsAllowed = 1;                 // number of jumps you can get while you're off the ground. set to 0 to make jumping while not grounded unavailable.
    public bool airJumpPowerDegrades = true;
    [Range(0.01F, 0.99F)]
    public float degradeMultiplier = 0.9F;            // multiplied by last jump's speed to get the next's speed.

    public bool superJumpFromCrouch = true;         // Boosting jump by crouching. Check if you want to enable boosted jump.

    public bool canAttack = true;                   // Kill movement from player and play attack animation


    public enum InAirMovementType { None, AppliedForce, SetForce }

    void Start()
    {
        // Sets the references for a more simple code.
        _anim = GetComponent<Animator>();               // Animatior.
        _body = GetComponent<Rigidbody2D>();            // RigidBody 2D Component.
        _lastJumpForce = jumpForce;

        // For art drawn facing left, so the first right input flips it.
        if (mirrorAnimation)
            _facingRight = false;
    }


    void FixedUpdate()
    {
        PlatformPhysics();
    }

    void Update()
    {
        // The script handles player input.
        PlatformControls();
    }

    /// <summary>
    /// Rotates the character's sprite 180 degrees.
    /// </summary>
    void FlipDirection()
    {
        // Switch the way the player is labelled as facing.     
        _facingRight = !_facingRight;

        // Multiply the player's x local scale by -1.
        Vector3 playerScale = transform.localScale;
        playerScale.x *= -1;
        transform.localScale = playerScale;
    }

    float MovementSpeed()
    {
        // Crouch wins over run.
        return _crouched ? crouchSpeed : _isRunning ? runSpeed : walkSpeed;
    }

    /// <summary>
    /// Sets speed directly, with no acceleration.
    /// </summary>
    void SetForceX(float force)
    {
        _body.velocity = new Vector2(force, _body.velocity.y);
        float move = Mathf.Abs(_body.velocity.x);
        _anim.SetFloat("Speed", move);
    }

    void SetForceY(float force)
    {
        _body.velocity = new Vector2(_body.velocity.x, force);
        float move = Mathf.Abs(_body.velocity.y);
        _anim.SetFloat("Speed", move);
    }

    void ApplyForceX(float force)
    {
        float totalForce = force * acceleration;

        // Adds an impulse of force times acceleration, then caps speed at force, e.g. target 5
        // with speed 7 gives 5. With zero input there is neither impulse nor cap, so only drag and
        // friction slow the body.
        _body.AddForce(new Vector2(totalForce, 0), ForceMode2D.Impulse);


        if (force > 0 && _body.velocity.x > force) //Going right
            _body.velocity = new Vector2(force, _body.velocity.y);
        else if (force < 0 && _body.velocity.x < force) //Going left
            _body.velocity = new Vector2(force, _body.velocity.y);
        

        float move = Mathf.Abs(_body.velocity.x);
        // Tiny speeds count as standing still for the animator.
        if (move < 0.2f) move = 0;
        _anim.SetFloat("Speed", move);
    }

    void ApplyForceY(float force)
    {
        float totalForce = force * acceleration;

        _body.AddForce(new Vector2(_body.velocity.x, totalForce), ForceMode2D.Impulse);


        if (force > 0 && _body.velocity.y > force) //Going up
            _body.velocity = new Vector2(_body.velocity.x, force);
        else if (force < 0 && _body.velocity.y < force) //Going down
            _body.velocity = new Vector2(_body.velocity.x, force);

        float move = Mathf.Abs(_body.velocity.y);
        if (move < 0.2f) move = 0;
        _anim.SetFloat("Speed", move);
    }


    void PlatformControls()
    {
        _horizontalMovement = Input.GetAxis("Horizontal");
        _verticalMovement = Input.GetAxis("Vertical");

        // Facing uses the raw axis, so input inside the 0.2 dead zone still turns the sprite.
        if (_horizontalMovement > 0 && !_facingRight)
        {
            FlipDirection();
        }
        else if (_horizontalMovement < 0 && _facingRight)
        {
            FlipDirection();
        }

        // Quantized to -1, 0 or 1: 0.5 gives 1 and 0.1 gives 0, so any tilt past 0.2 moves at full
        // speed.
        _horizontalMovement = _horizontalMovement > 0.2f ? 1 : _horizontalMovement < -0.2f ? -1 : 0;

        if (canJump)
        {
            // _grounded is refreshed in FixedUpdate and can be a frame old. While grounded with
            // upward speed of 20 or more, the press falls through to an air jump.
            if (Input.GetButtonDown("Jump") && _grounded && _body.velocity.y < 20)
            {
                // Set at once so the animator leaves the grounded state before the next physics
                // step.
                _anim.SetBool("Ground", false);
                /// First jump sound
                GetComponent<AudioSource>().PlayOneShot(jumpSound, 1F);

                // Clears vertical speed so jump height does not depend on rising or falling speed.
                _body.velocity = new Vector2(_body.velocity.x, 0);
				if (superJumpFromCrouch && _crouched)
				{
					_body.AddForce(new Vector2(0, jumpBoost), ForceMode2D.Impulse);
				}
				else
				{
					_body.AddForce(new Vector2(0, jumpForce), ForceMode2D.Impulse);
				}
                Debug.Log("jumping");
            }
            else if (Input.GetButtonDown("Jump") && airJumpsAllowed > _airJumpsPerformed)
            {
                ++_airJumpsPerformed;
                GetComponent<AudioSource>().PlayOneShot(doubleJumpSound, 1F);

                _body.velocity = new Vector2(_body.velocity.x, 0);
                if (airJumpPowerDegrades)
                {
                    _lastJumpForce *= degradeMultiplier;
                    _body.AddForce(new Vector2(0, _lastJumpForce), ForceMode2D.Impulse);
                }
                else _body.AddForce(new Vector2(0, jumpForce), ForceMode2D.Impulse);
                Debug.Log("double jumping");
            }
        }

        if (canCrouch)
            _crouched = _verticalMovement < 0f;
        else _crouched = false;

        if (canRun)
            _isRunning = Input.GetButton("Run");
    }

    private void PlatformPhysics()
    {
        // With canFall off the player counts as always grounded, so ground jumps are unlimited and
        // the air-jump count keeps resetting.
        if (canFall) _grounded = Physics2D.OverlapCircle(groundCheck.position, _groundRadius, whatIsGround);
        else _grounded = true;

        _anim.SetBool("Ground", _grounded);
        _anim.SetFloat("vSpeed", _body.velocity.y);
        _anim.SetBool("Crouching", _crouched);

        if (canJump)
        {
            if (_grounded)
            {
                _airJumpsPerformed = 0;
                _lastJumpForce = jumpForce;
            }
            else if (airMovement == InAirMovementType.None)
            {
                // Airborne with None skips horizontal control and the platform layer update.
                return;
            }

            bool hasPlayerLayer = true, hasOWPLayer = true;

            if (LayerMask.NameToLayer("Player") < 0)
                hasPlayerLayer = false;

            if (LayerMask.NameToLayer("OneWayPlatform") < 0)
                hasOWPLayer = false;

            // Global layer setting: everything on Player passes through one-way platforms while
            // this body rises and collides again once it falls or stops.
            if (hasPlayerLayer && hasOWPLayer)
                Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("OneWayPlatform"), _body.velocity.y > 0);
        }

        // Grounded and AppliedForce accelerate by impulse; SetForce sets speed at once.
        if (_grounded)
            ApplyForceX(_horizontalMovement * MovementSpeed());
        else if (airMovement == InAirMovementType.AppliedForce)
            ApplyForceX(_horizontalMovement * MovementSpeed());
        else if (airMovement == InAirMovementType.SetForce)
            SetForceX(_horizontalMovement * MovementSpeed());
    }

}

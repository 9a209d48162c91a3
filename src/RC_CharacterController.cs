/*
 * Drives a 2D character from input through a Rigidbody2D and Animator, using either a platformer
 * or a top-down scheme chosen once in Start. Start binds one controls method and one physics
 * method into a small state machine. Update then runs the controls callback each frame, and
 * FixedUpdate runs the physics callback. The controls methods read input into shared fields such
 * as the movement axes, crouch and run. The physics methods later turn those fields into velocity,
 * forces and animator parameters.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Animator))]
[AddComponentMenu("Recourse/Character/Character Controller")]
public class RC_CharacterController : MonoBehaviour {
    /// <summary>
    /// Parameterless callback type used to plug a scheme's control or physics method into the state
    /// machine.
    /// </summary>
    public delegate void RemoteMethodCall();

    /// <summary>
    /// Holds the two bound callbacks; its Update and UpdatePhysics only invoke them, logging a
    /// warning on every call while one is unset.
    /// </summary>
    public class CharacterStateMachine {
        private RemoteMethodCall _updateControls, _updatePhysics;

        public void SetControlsUpdate(RemoteMethodCall call) {
            _updateControls = call;
        }
        public void SetPhysicsUpdate(RemoteMethodCall call) {
            _updatePhysics = call;
        }

        public void Update() {
            if (_updateControls != null) _updateControls();
            else Debug.LogWarning("Player controls are not being updated");
        }
        public void UpdatePhysics() {
            if (_updatePhysics != null) _updatePhysics();
            else Debug.LogWarning("Player Physics are not being updated");
        }
    }


    public enum ControlScheme {Platformer, TopDown}
    [Header("Movement Settings")]
    public ControlScheme controlScheme;

    public bool canCrouch = true;
    public bool canJump = true;
    public bool canRun, canFall = true;

    /// <summary>
    /// Target horizontal speeds; acceleration scales the impulse ApplyForceX adds on each physics
    /// step.
    /// </summary>
    public float crouchSpeed = 1.5f, walkSpeed = 5f, runSpeed = 7f, acceleration = 5f;


    public enum InAirMovementType {None, AppliedForce, SetForce}
    [Header("Jump Settings")]
    public InAirMovementType airMovement = InAirMovementType.AppliedForce;

    /// <summary>
    /// Impulses for a normal jump and for a jump started while crouched; the crouch boost is used
    /// only when superJumpFromCrouch is set.
    /// </summary>
    public float jumpForce = 549, jumpBoost = 680;
    public int airJumpsAllowed = 1;
    public bool airJumpPowerDegrades = true;

    /// <summary>
    /// Each degrading air jump multiplies the previous jump impulse by this value, e.g. 549 becomes
    /// 494.1 and then 444.69.
    /// </summary>
    [Range(0.01f, 0.99f)]
    public float degradeMultiplier = 0.9f;

    public bool superJumpFromCrouch = true;

    private Animator _anim;
    private Rigidbody2D _body;
    private bool _grounded, _crouched, _isRunning, _facingRight = true;
    /// <summary>
    /// _groundRadius is the radius of the overlap circle tested at groundCheck to decide whether
    /// the character is grounded.
    /// </summary>
    private float _horizontalMovement, _verticalMovement, _groundRadius = 0.05f;
    private int _airJumpsPerformed = 0;
    /// <summary>
    /// Impulse of the latest jump; it is reset to jumpForce whenever grounded, so degrading air
    /// jumps restart from full power.
    /// </summary>
    private float _lastJumpForce = 0;
	
	public bool canAttack = true;

    [Header("Other Settings")]
    public bool mirrorAnimation;
    public Transform groundCheck;
    public LayerMask whatIsGround;

    [Header("Audio Settings")]
    public AudioClip jumpSound;
    public AudioClip doubleJumpSound;

    private CharacterStateMachine brain = new CharacterStateMachine();


    void Start () {
        _anim = GetComponent<Animator>();
        _body = GetComponent<Rigidbody2D>();

        // Seeds the degrading air-jump chain before the first physics step resets it.
        _lastJumpForce = jumpForce;

        // Starting with _facingRight false means the first rightward input flips the scale.
        if (mirrorAnimation) {
            _facingRight = false;
        }
        // Binds the control and physics callbacks for the chosen scheme; both enum values are
        // covered, so the state machine gets both callbacks.
        if (controlScheme == ControlScheme.Platformer) {
            brain.SetControlsUpdate(PlatformControls);
            brain.SetPhysicsUpdate(PlatformPhysics);
        }
        else if (controlScheme == ControlScheme.TopDown) {
            brain.SetControlsUpdate(TopDownControls);
            brain.SetPhysicsUpdate(TopDownPhysics);
        }
    }

    /// <summary>
    /// The physics callback runs on the fixed timestep, reading whatever input the last Update
    /// stored.
    /// </summary>
    void FixedUpdate() {
        brain.UpdatePhysics();
    }

    void Update() {
        brain.Update();
    }

    void FlipDirection() {
        _facingRight = !_facingRight;
        // Negating the local x scale mirrors the sprite and all child transforms, including
        // groundCheck's horizontal offset.
        Vector3 scale = transform.localScale;
        scale.x *= -1;
        transform.localScale = scale;
    }

    float MovementSpeed() {
        // Crouching takes priority over running, and running over walking.
        return _crouched ? crouchSpeed : _isRunning ? runSpeed : walkSpeed;
    }
    /// <summary>
    /// Overwrites horizontal velocity directly and reports its absolute value to the animator's
    /// Speed parameter; used for SetForce air control and top-down movement.
    /// </summary>
    void SetForceX(float force) {
        _body.velocity = new Vector2(force, _body.velocity.y);

        float speed = Mathf.Abs(_body.velocity.x);
        _anim.SetFloat("Speed", speed);
    }
    void SetForceY(float force) {
        _body.velocity = new Vector2(_body.velocity.x, force);

        float speed = Mathf.Abs(_body.velocity.y);
        _anim.SetFloat("Speed", speed);
    }
    /// <summary>
    /// Adds an impulse of force times acceleration, then caps velocity at force in the direction of
    /// travel. Example: force 5 with acceleration 5 adds an impulse of 25, and any resulting x
    /// velocity above 5 is set back to 5. A force of 0 adds nothing and caps nothing.
    /// </summary>
    void ApplyForceX(float force) {
        float x = force * acceleration;
        _body.AddForce(new Vector2(x, 0), ForceMode2D.Impulse);
        if ((force > 0 && _body.velocity.x > force) || (force < 0 && _body.velocity.x < force)) {
            _body.velocity = new Vector2(force, _body.velocity.y);
        }
    }
    void ApplyForceY(float force) {
        float y = force * acceleration;
        _body.AddForce(new Vector2(_body.velocity.x, y), ForceMode2D.Impulse);
        if ((force > 0 && _body.velocity.y > force) || (force < 0 && _body.velocity.y < force)) {
            _body.velocity = new Vector2(_body.velocity.x, force);
        }
    }

    void PlatformControls() {
        _horizontalMovement = Input.GetAxis("Horizontal");
        _verticalMovement = Input.GetAxis("Vertical");

        // Facing uses the raw axis, so even a tilt below the dead zone turns the character.
        if (_horizontalMovement > 0 && !_facingRight) {
            FlipDirection();
        }
        else if (_horizontalMovement < 0 && _facingRight) {
            FlipDirection();
        }

        // Snaps the axis to -1, 0 or 1 with a 0.2 dead zone, e.g. 0.5 becomes 1 and 0.1 becomes 0;
        // physics then multiplies this by MovementSpeed.
        _horizontalMovement = _horizontalMovement > 0.2f ? 1 : (_horizontalMovement < -0.2f ? -1 : 0);

        if (canJump) {
            // A ground jump needs _grounded from the last physics step and an upward speed under
            // 20.
            if (Input.GetButtonDown("Jump") && _grounded && _body.velocity.y < 20) {
                _anim.SetBool("Ground", false);
                GetComponent<AudioSource>().PlayOneShot(jumpSound, 1);
                // Zeroing vertical velocity first makes the jump height independent of any current
                // rise or fall.
                _body.velocity = new Vector2(_body.velocity.x, 0);
                if (superJumpFromCrouch && _crouched) {
                    _body.AddForce(new Vector2(0, jumpBoost), ForceMode2D.Impulse);
                }
                else {
                    _body.AddForce(new Vector2(0, jumpForce), ForceMode2D.Impulse);
                }
                Debug.Log("jumping");
            }
            else if (Input.GetButtonDown("Jump") && airJumpsAllowed > _airJumpsPerformed) {
                _airJumpsPerformed++;

                GetComponent<AudioSource>().PlayOneShot(doubleJumpSound, 1);

                _body.velocity = new Vector2(_body.velocity.x, 0);
                if (airJumpPowerDegrades) {
                    // Each degrading air jump is weaker than the last, compounding down from
                    // jumpForce.
                    _lastJumpForce *= degradeMultiplier;
                    _body.AddForce(new Vector2(0, _lastJumpForce), ForceMode2D.Impulse);
                }
                else {
                    _body.AddForce(new Vector2(0, jumpForce), ForceMode2D.Impulse);
                }
                Debug.Log("double jumping");
            }
        }

        // Recomputed each frame, so crouching lasts only while the vertical axis is held below
        // zero.
        _crouched = canCrouch && _verticalMovement < 0;

        if (canRun) {
            _isRunning = Input.GetButton("Run") && canRun;
        }
    }
    void PlatformPhysics() {

        if (canFall) {
            // Grounded when any collider on whatIsGround overlaps the small circle at groundCheck;
            // with canFall off the character counts as grounded.
            _grounded = Physics2D.OverlapCircle(groundCheck.position, _groundRadius, whatIsGround);
        }
        else {
            _grounded = true;
        }

        _anim.SetBool("Ground", _grounded);
        _anim.SetFloat("vSpeed", _body.velocity.y);
        _anim.SetBool("Crouching", _crouched);

        if (canJump) {
            // Landing restores the air jump count and the jump power.
            if (_grounded) {
                _airJumpsPerformed = 0;

                _lastJumpForce = jumpForce;
            }
            else if (airMovement == InAirMovementType.None) {
                // With no air control, leaving the ground skips both the one-way platform update
                // and horizontal movement.
                return; // no movement in air then
            }

            // One-way platforms are handled only when both named layers exist, because NameToLayer
            // returns -1 for a missing layer.
            bool canPassThrough = true;
            if (LayerMask.NameToLayer("Player") < 0) canPassThrough = false;
            if (LayerMask.NameToLayer("OneWayPlatform") < 0) canPassThrough = false;

            if (canPassThrough) {
                // Collisions with one-way platforms are ignored while rising, so the character
                // jumps up through them and lands on them when falling. This step is skipped when
                // canJump is false.
                Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("OneWayPlatform"), _body.velocity.y > 0);
            }
        }
        // On the ground, movement uses the capped impulse whatever airMovement is set to.
        if (_grounded) {
            ApplyForceX(_horizontalMovement * MovementSpeed());
        }
        else if (airMovement == InAirMovementType.AppliedForce) {
            ApplyForceX(_horizontalMovement * MovementSpeed());
        }
        else if (airMovement == InAirMovementType.SetForce) {
            SetForceX(_horizontalMovement * MovementSpeed());
        }
    }

    void TopDownControls() {
        _horizontalMovement = Input.GetAxis("Horizontal");
        _verticalMovement = Input.GetAxis("Vertical");

        if (_horizontalMovement > 0 && !_facingRight) {
            FlipDirection();
        }
        else if (_horizontalMovement < 0 && _facingRight) {
            FlipDirection();
        }

        // Speed is fed as 1 or 0 rather than as a magnitude, so the animation only knows moving or
        // still.
        float speed = _horizontalMovement != 0 ? 1 : (_verticalMovement != 0 ? 1 : 0);
        _anim.SetFloat("Speed", speed);
    }
    void TopDownPhysics() {

        // An axis at zero leaves that velocity component unchanged, so the body keeps the velocity
        // it already had on that axis.
        if (_verticalMovement != 0) {
            SetForceY(_verticalMovement * MovementSpeed());
        }
        if (_horizontalMovement != 0) {
            SetForceX(_horizontalMovement * MovementSpeed());
        }
    }
}

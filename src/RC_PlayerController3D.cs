/*
 * Drives a first-person CharacterController while the game state is Playing. Update latches jump
 * presses and tracks landing and leaving the ground; FixedUpdate reads input, moves along the
 * ground in the camera's facing, applies gravity or ground stickiness and jump speed, then
 * advances the step cycle and head bob. A handler on RC_GameManager.OnGameStateChanged locks or
 * frees the cursor and is removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityStandardAssets.Utility;
using Random = UnityEngine.Random;

[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(AudioSource))]
public class RC_PlayerController3D : MonoBehaviour
{
    [Header("Camera")]
    [SerializeField]
    private bool m_UseHeadBob;
    private Camera m_Camera;
    private float m_StepCycle;
    private float m_NextStep;
    private Vector3 m_OriginalCameraPosition;
    private CameraRefocus m_CameraRefocus;


    private CharacterController m_CharacterController;
    private bool m_PreviouslyGrounded;
    private bool m_Jumping;
    private bool m_IsWalking;
    private bool m_IsRunning;
    private bool m_IsCrouching;
    /// <summary>
    /// Set in Update but cleared only when a grounded FixedUpdate uses it, since GetButtonDown is
    /// true for one frame, which may have no fixed step.
    /// </summary>
    private bool m_PressedJump; //This fixes the bug where you can only jump while NOT in run mode.
    private Vector2 m_Input;
    private CollisionFlags m_CollisionFlags;

    [Header("Movement")]
    [SerializeField]
    private float m_CrouchSpeed = 2.0f;
    [SerializeField]
    private float m_WalkSpeed = 5.00f;
    [SerializeField]
    private float m_RunSpeed = 10.0f;

    [SerializeField]
    [Range(0f, 2f)]
    private float m_CrouchstepLengthen = 1.2f;
    [SerializeField]
    [Range(0f, 1f)]
    private float m_WalkstepLengthen = 1.0f;
    [SerializeField]
    [Range(0f, 1f)]
    private float m_RunstepLengthen = 0.7f;
    private Vector3 m_MoveDir = Vector3.zero;

    [Header("Jumping")]
    [SerializeField]
    private float m_JumpSpeed = 7f;
    [SerializeField]
    private float m_StickToGroundForce = 10f;
    [SerializeField]
    private float m_GravityMultiplier = 2f;
    [SerializeField]
    private CurveControlledBob m_HeadBob = new CurveControlledBob();
    [SerializeField]
    private LerpControlledBob m_JumpBob = new LerpControlledBob();
    [SerializeField]
    private float m_StepInterval = 5f;
    private AudioSource m_AudioSource;


    // Use this for initialization
    void Start()
    {
        m_CharacterController = GetComponent<CharacterController>();

        m_Camera = GetComponentInChildren<Camera>();

        // Baseline height the camera returns to while airborne or standing still.
        m_OriginalCameraPosition = m_Camera.transform.localPosition;
        m_CameraRefocus = new CameraRefocus(m_Camera, transform, m_Camera.transform.localPosition);
        m_HeadBob.Setup(m_Camera, m_StepInterval);

        m_StepCycle = 0f;
        m_NextStep = m_StepCycle/2f;
        m_Jumping = false;

        // The event is reached through the type, so it is static and would keep referencing this
        // object without the removal in OnDestroy.
        RC_GameManager.OnGameStateChanged += GameStateChanged;
    }

    void OnDestroy()
    {
        RC_GameManager.OnGameStateChanged -= GameStateChanged;
    }

    void GameStateChanged(RC_GameManager.GameState current, RC_GameManager.GameState next)
    {
        // Every state except Paused locks and hides the cursor.
        if (next == RC_GameManager.GameState.Paused)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    void Update()
    {
        // Requires RC_GameManager.instance to exist; any other state freezes input and movement.
        if (RC_GameManager.instance.CurrentGameState != RC_GameManager.GameState.Playing)
            return;

        DoJumpLogic();
        DoWeaponInput();
    }


    void FixedUpdate()
    {
        if (RC_GameManager.instance.CurrentGameState != RC_GameManager.GameState.Playing)
            return;

        float speed;

        GetInputDirectionAndSpeed(out speed);

        // always move along the camera forward as it is the direction that it being aimed at
        Vector3 desiredMove = m_Camera.transform.forward*m_Input.y + m_Camera.transform.right*m_Input.x;

        // get a normal for the surface that is being touched to move along it
        RaycastHit hitInfo;
        // Finds the surface normal below, within half the controller height; only the normal is
        // used.
        Physics.SphereCast(transform.position, m_CharacterController.radius, Vector3.down, out hitInfo,
                           m_CharacterController.height/2f);
        // Normalized after projection so speed alone sets the pace; only x and z are kept.
        desiredMove = Vector3.ProjectOnPlane(desiredMove, hitInfo.normal).normalized;

        m_MoveDir.x = desiredMove.x * speed;
        m_MoveDir.z = desiredMove.z * speed;


        if (m_CharacterController.isGrounded)
        {
            // A steady downward push keeps the controller on the ground, since isGrounded reflects
            // whether the last Move hit below.
            m_MoveDir.y = -m_StickToGroundForce;

            if (m_PressedJump)
            {
                m_MoveDir.y = m_JumpSpeed;
                m_PressedJump = false;
                m_Jumping = true;
            }

        }
        else
        {
            // Fall speed builds each fixed step; with gravity -9.81 and multiplier 2, y drops by
            // about 19.6 per second.
            m_MoveDir += Physics.gravity*m_GravityMultiplier*Time.fixedDeltaTime;
        }
        // Move takes a displacement, so velocity is scaled by the step time; the flags feed
        // OnControllerColliderHit.
        m_CollisionFlags = m_CharacterController.Move(m_MoveDir*Time.fixedDeltaTime);

        ProgressStepCycle(speed);
        UpdateCameraPosition(speed);
    }

    void DoJumpLogic()
    {

        if (!m_PressedJump)
        {
            m_PressedJump = Input.GetButtonDown("Jump");
        }


        // On landing, starts the jump bob and clears the built-up fall speed.
        if (!m_PreviouslyGrounded && m_CharacterController.isGrounded)
        {
            StartCoroutine(m_JumpBob.DoBobCycle());
            m_MoveDir.y = 0f;
            m_Jumping = false;
        }
        // Stepping off a ledge without jumping clears the -m_StickToGroundForce left from the
        // ground, so the fall starts from rest.
        if (!m_CharacterController.isGrounded && !m_Jumping && m_PreviouslyGrounded)
        {
            m_MoveDir.y = 0f;
        }

        // Kept last so both checks above compare against the previous frame.
        m_PreviouslyGrounded = m_CharacterController.isGrounded;
    }

    void DoWeaponInput()
    {
    }

    void GetInputDirectionAndSpeed(out float speed)
    {
        // Read input
        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");
        // Shift wins over Ctrl: holding both runs, and crouch speed applies only with Ctrl alone.
        m_IsRunning = Input.GetKey(KeyCode.LeftShift);
        m_IsCrouching = Input.GetKey(KeyCode.LeftControl);
        m_IsWalking = !m_IsRunning && !m_IsCrouching;

        // set the desired speed to be walking or running
        speed = m_IsWalking ? m_WalkSpeed : m_IsRunning ? m_RunSpeed : m_CrouchSpeed;
        m_Input.x = horizontal;
        m_Input.y = vertical;

        // normalize input if it exceeds 1 in combined length:
        if (m_Input.sqrMagnitude > 1)
        {
            m_Input.Normalize();
        }
    }

    void ProgressStepCycle(float speed)
    {
        if (m_CharacterController.velocity.sqrMagnitude > 0 && (m_Input.x != 0f || m_Input.y != 0f))
        {
            float stepLengthen = m_IsWalking ? m_WalkstepLengthen : m_IsRunning ? m_RunstepLengthen : m_CrouchstepLengthen;

            // Walking at 5 with lengthen 1.0 adds (5 + 5) * 0.02 = 0.2 per 0.02 s step; with
            // m_StepInterval 5, that passes m_NextStep every half second.
            m_StepCycle += (m_CharacterController.velocity.magnitude + (speed*stepLengthen))*
                            Time.fixedDeltaTime;
        }

        if (!(m_StepCycle > m_NextStep))
        {
            return;
        }

        m_NextStep = m_StepCycle + m_StepInterval;
    }

    void UpdateCameraPosition(float speed)
    {
        if (!m_UseHeadBob)
        {
            return;
        }

        Vector3 localPosition;
        // The curve bob runs only while grounded and moving, driven by speed plus the stride term;
        // the jump bob offset is subtracted from height in both branches.
        if (m_CharacterController.velocity.magnitude > 0 && m_CharacterController.isGrounded)
        {
            float stepLengthen = m_IsWalking ? m_WalkstepLengthen : m_IsRunning ? m_RunstepLengthen : m_CrouchstepLengthen;

            m_Camera.transform.localPosition = m_HeadBob.DoHeadBob(m_CharacterController.velocity.magnitude + (speed * stepLengthen));
            localPosition = m_Camera.transform.localPosition;
            localPosition.y = m_Camera.transform.localPosition.y - m_JumpBob.Offset();
        }
        else
        {
            localPosition = m_Camera.transform.localPosition;
            localPosition.y = m_OriginalCameraPosition.y - m_JumpBob.Offset();
        }
        m_Camera.transform.localPosition = localPosition;

        m_CameraRefocus.SetFocusPoint();
    }

    // This script pushes all rigidbodies that the character touches
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        Rigidbody body = hit.collider.attachedRigidbody;

        //dont move the rigidbody if the character is on top of it
        if (m_CollisionFlags == CollisionFlags.Below)
        {
            return;
        }

        if (body == null || body.isKinematic)
        {
            return;
        }
        // The impulse is a tenth of the character's velocity, applied at the contact point;
        // missing or kinematic bodies are skipped above.
        body.AddForceAtPosition(m_CharacterController.velocity*0.1f, hit.point, ForceMode.Impulse);
    }
}

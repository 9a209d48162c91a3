/*
 * Drives a 2D character along the x axis through a small stack-based state machine. Start pushes
 * one behaviour method (Roam, Guard or Patrol) chosen from movement, and Update runs whichever
 * method is on top each frame. Roam and Patrol share the decision timer, speed and facing fields.
 * Each counts the timer down and picks a new horizontal speed when it runs out. It then writes
 * that speed into the Rigidbody2D's x velocity, keeps the y velocity, and passes both to the
 * Animator. Side collisions can force an immediate decision, and camera triggers show or hide the
 * child sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BrainState = TopDown_AI.BrainState;



/// SIMPLE 2D AI
/// 
/// Set the AI to move back and forth along the x axis.

[RequireComponent(typeof(Animator), typeof(Rigidbody2D))]
/// <summary>
/// Basic 2D AI that roams or patrols along the x axis and can get tired.
/// </summary>
public class BasicAI : MonoBehaviour
{
	public enum NatureType
	{
        Friendly,
        Neutral,
        Hostile
    }

	[System.Serializable]
	public class MovementParameters
	{
		public bool canJump       = false;
		public float walkSpeed    = 4;
		public float runSpeed     = 4;
		public float jumpForce    = 400f;
		public bool canGetTired   = true;
		public float maxEnergy    = 100;
		public float restTime     = 15;
	};

	[System.Serializable]
	public class PatrolParameters
	{
		public Transform[]  patrolPoints;
		public bool         reverseWhenDone;
		public bool         pickRandomPoint;
		public bool         stopAtPoints       = true;
		public Vector2      stopTimeRange      = new Vector2(1, 3);
		public bool         LookAroundWhenStopped;
	}

	public enum MovementType
	{
      Roam,
      Gaurd,
      Patrol,
      Mimic,
      Mirror
    }

    public enum MoodType
    {
      Ignore,
      Flee,
      Follow,
      FollowShy,
      AttackOnSight,
      Seek,
      PMS,
    }

	public MovementType  movement;
    public MoodType      mood;
    public NatureType    nature              = NatureType.Neutral;
    public MovementParameters movementParameters;
    public PatrolParameters patrolParameters;
    public Vector2       damagePushBack      = new Vector2(200, 200);
    public float         decisionTime        = 5;
    public float         damage;

    private int          _dir               = 0;
    private float        _walkSpeed         = 0;
    private float        _currentSpeed      = 0;
    private bool         _facingRight       = true;
    private Animator     _anim;
    private float        _currentEnergy     = 100;
    private float        _maxEnergy         = 100;
    private float        _restTime          = 10;
    private float        _currentDecisionTime;
    private int          _currentPatrolPoint = 0;

	private StackFSM _brain = new StackFSM();
	
	/// <summary>
	/// Any movement other than Roam, Gaurd or Patrol leaves the brain empty, so StackFSM.Update
	/// logs a message each frame instead of moving the character.
	/// </summary>
	void Start()
	{
		//Set brain parameters
		if(movement == MovementType.Roam)
		{
			_brain.SetState(Roam);
		}
		else if(movement == MovementType.Gaurd)
		{
			_brain.SetState(Guard);
		}
		else if(movement == MovementType.Patrol)
		{
			_brain.SetState(Patrol);
		}

        // Integer Random.Range excludes its upper bound, so this gives 1 (stop), 2 (left) or 3
        // (right), the codes Roam reads.
        _dir = Random.Range(1, 4);

		//Get necessary components
		_anim             = GetComponent<Animator>();

		//Set movement parameters
		_walkSpeed                = movementParameters.walkSpeed;
		// A random start between 0 and decisionTime spreads the first decisions of several
		// characters over different frames instead of having them all act together.
		_currentDecisionTime      = Random.Range(0, decisionTime);
		_maxEnergy                = movementParameters.maxEnergy;
		_currentEnergy            = _maxEnergy;
        _restTime                 = movementParameters.restTime;
	}
	
	void Update()
	{
		_brain.Update();
	}

    /// <summary>
    /// Counts the decision timer down each frame. When it runs out, it resets the timer to
    /// decisionTime and, with a one-in-four chance (Random.Range(1, 5) yields 1 to 4), rolls a new
    /// direction code, so most decisions repeat the previous direction.
    /// </summary>
    public void Roam()
    {
        _currentDecisionTime -= Time.deltaTime;

        if(_currentDecisionTime <= 0)
        {
            _currentDecisionTime = decisionTime;
				
                if (Random.Range(1, 5) == 1)
                {
                    _dir = Random.Range(1, 4);
                }

                //stop
                if (_dir == 1)
                {
                    _currentSpeed = 0;
                }
                //go left
                else if (_dir == 2)
                {
                    if (_facingRight)
                    {
                        // A move left or right flips the sprite only when it faces the other way,
                        // which keeps _facingRight matching the sign of _currentSpeed.
                        FlipDirection();
                    }

                    _currentSpeed = -_walkSpeed;
                }
                //go right
                else if (_dir == 3)
                {
                    if (!_facingRight)
                    {
                        FlipDirection();
                    }

                    _currentSpeed = _walkSpeed;
                }

            // Energy drops by the speed magnitude once per decision, not per frame: with walkSpeed
            // 4 and maxEnergy 100, twenty-five moving decisions empty it, while standing still
            // costs nothing.
            ExpendEnergy(_currentSpeed);
        }

        // Checked every frame, so exhaustion overrides the speed chosen above before it reaches
        // the Rigidbody2D.
        CheckEnergy();

        // Only x is driven; keeping the current y velocity leaves gravity and any vertical impulse
        // to the physics engine.
        GetComponent<Rigidbody2D>().velocity = new Vector2(_currentSpeed, GetComponent<Rigidbody2D>().velocity.y);

        _anim.SetFloat("Speed", Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x));
        _anim.SetFloat("vSpeed", GetComponent<Rigidbody2D>().velocity.y);
    }

    public void Guard()
    {
    }

	/// <summary>
	/// Walks toward the current patrol point on x only and re-checks every half second. Within one
	/// unit on either side it counts as arrived, optionally waits a random time from stopTimeRange,
	/// and moves on to the next point.
	/// </summary>
	public void Patrol()
	{
		_currentDecisionTime -= Time.deltaTime;
			
		// With no points the character switches itself to roaming: popping Patrol before pushing
		// Roam leaves Roam on top, and the return skips this frame's movement.
		if(patrolParameters.patrolPoints.Length < 1)
		{
			Debug.LogWarning(name + " cannot patrol. Patrol points have not been set.");
			movement = MovementType.Roam;
			_brain.RemoveState();
			_brain.SetState(Roam);
			return;
		}

		if(_currentDecisionTime <= 0)
		{
			_currentDecisionTime = 0.5f;

			Vector3 point       = patrolParameters.patrolPoints[_currentPatrolPoint].position;
			float npcToPointX   = point.x - transform.position.x;

			// Example: a point at x 10 and the character at x 8.5 give 1.5, so it faces right and
			// walks; at x 9.5 the difference of 0.5 falls into the arrival branch.
			if(npcToPointX > 1)
			{
				if(!_facingRight)
				{
					FlipDirection();
				}

				_currentSpeed = _walkSpeed;
			}
			else if(npcToPointX < -1)
			{
				if(_facingRight)
				{
					FlipDirection();
				}

				_currentSpeed = -_walkSpeed;
			}
			else
			{
				if(patrolParameters.stopAtPoints)
				{
					// Waiting reuses the decision timer, so no new check happens until the stop
					// time passes; with stopAtPoints off the 0.5 second re-check stays and the
					// previous speed is kept.
					_currentDecisionTime = Random.Range(patrolParameters.stopTimeRange.x, patrolParameters.stopTimeRange.y);
					_currentSpeed = 0;
				}

				if(patrolParameters.pickRandomPoint)
				{
					// A random pick can return the current index again, in which case the
					// character is already there and arrives again on the next check.
					_currentPatrolPoint = Random.Range(0, patrolParameters.patrolPoints.Length);
				}
				else
				{
					// Sequential order wraps: with three points, index 2 goes back to 0.
					if(_currentPatrolPoint < patrolParameters.patrolPoints.Length - 1)
					{
						_currentPatrolPoint += 1;
					}
					else
					{
						_currentPatrolPoint = 0;
					}
				}
			}
		}

		GetComponent<Rigidbody2D>().velocity = new Vector2(_currentSpeed, GetComponent<Rigidbody2D>().velocity.y);

		//Change the animation speed, if there is one
		_anim.SetFloat("Speed", Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x));
		_anim.SetFloat("vSpeed", GetComponent<Rigidbody2D>().velocity.y);
	}

    public void Mimic()
    {
    }

    public void Mirror()
    {
        
    }

    public void Flee()
    {
        Debug.Log("im fleeing");
    }

    public void Follow()
    {
        Debug.Log("im following");
    }

    public void Attack()
    {
        Debug.Log("im attacking");
    }

    public void Seek()
    {
        Debug.Log("im seeking");
    }

    /// <summary>
    /// Negating the x scale mirrors the object together with its children; callers flip only when
    /// _facingRight disagrees with the new direction, so the flag and the scale stay in step.
    /// </summary>
    private void FlipDirection()
    {
        _facingRight = !_facingRight;

        Vector3 theScale = transform.localScale;
        theScale.x *= -1;
        transform.localScale = theScale;
    }

    /// <summary>
    /// Refills energy immediately but starts a rest: the decision timer becomes restTime and speed
    /// zero, so the character stands still until that timer expires and Roam decides again.
    /// </summary>
    private void CheckEnergy()
    {
        if(movementParameters.canGetTired && _currentEnergy <= 0)
        {
            _currentDecisionTime = _restTime;
            _currentEnergy       = _maxEnergy;
            _currentSpeed        = 0;
            Debug.Log("IM TIRED");
        }
    }

    private void ExpendEnergy(float energy)
    {
        _currentEnergy -= Mathf.Abs(energy);
    }

	void OnCollisionEnter2D(Collision2D coll) 
	{
	    // Get the direction
	    ContactPoint2D contact = coll.contacts[0];

	    // let's check the x first
	    float normalX = contact.normal.x;
	    float normalY = contact.normal.y;

	    // Only a contact whose normal is mainly horizontal counts as hitting a side; floor and
	    // ceiling contacts change nothing.
	    if (Mathf.Abs(normalX) > Mathf.Abs(normalY)) 
	    { 
	        if (normalX > 0)
	        {
	            // move right
	            _dir = 3;
	            // The direction set here can still be replaced by the one-in-four re-roll in the
	            // decision this triggers.
	            _currentDecisionTime = 0; // instant decision
	        }
	        else
	        {
	            // move left
	            _dir = 2;
	            _currentDecisionTime = 0; // instant decision
	        }
	    } 
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		// Sprites are shown only while the camera-tagged trigger overlaps this object;
		// GetComponentsInChildren also includes this object's own SpriteRenderer.
		if(other.tag == "MainCamera")
		{
			SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();

			foreach(SpriteRenderer sprite in sprites)
			{
				sprite.enabled = true;
			}
		}
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if(other.tag == "MainCamera")
		{
			SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();

			foreach(SpriteRenderer sprite in sprites)
			{
				sprite.enabled = false;
			}
		}
	}

	/// <summary>
	/// A stack of behaviour delegates: SetState pushes a state unless it equals the one on top,
	/// RemoveState pops the top, which throws on an empty stack, and Update runs only the top one.
	/// </summary>
	public class StackFSM
	{
		private Stack<BrainState> _activeState = new Stack<BrainState>();

		public void RemoveState()
		{
			_activeState.Pop();
		}
		public void SetState(BrainState state)
		{
			// Delegate equality compares target and method, so pushing Roam while Roam is already
			// on top is ignored, though Roam can still sit further down the stack.
			if(this.GetCurrentState() != state)
        	{
            	_activeState.Push(state);
        	}
		}

        public BrainState GetCurrentState()
        {
            return _activeState.Count > 0 ? _activeState.Peek() : null;
        }

        public void Update()
        {
            BrainState state = GetCurrentState();

            if (state != null)
                state();
            else
                Debug.Log("_activeState is null. [" + _activeState + "]");
        }
	}
}

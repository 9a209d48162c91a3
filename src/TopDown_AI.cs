/*
 * Moves a top-down NPC through a stacking state machine. Start adds one behaviour chosen from
 * idleMovementType, each Update runs the top behaviour to set currentVelocity, and FixedUpdate
 * writes that velocity to the Rigidbody2D. ChangeDirections turns a direction code into
 * directionVelocity, sprite facing and line-of-sight rotation. Damage pauses both the brain and
 * the velocity write for a short stun and applies knockback and health loss. On death it raises
 * the static OnNpcDead event before destroying the object.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Top down ai.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class TopDown_AI : MonoBehaviour 
{
	public enum MovementType
	{
		None                = 0,
		Guard               = 10,
		Roam                = 20,
		Patrol              = 30,
		Mimic               = 40,
		Mirror              = 50,
		Chase               = 60,
		Follow              = 70,
		Avoid               = 80,
    	Diagonal            = 90
	}

	public enum MovementDirection
	{
		Up,
		Right,
		Down,
		Left,
		Random
	}

	public delegate void NpcDeadEvent();
	/// <summary>
	/// Static, so one subscription hears the death of every NPC, with no argument saying which one
	/// died.
	/// </summary>
	public static event NpcDeadEvent OnNpcDead;

	//MODULES (PRETTY MUCH COMPONENTS)
	public CharacterSight		lineOfSight;

    [Header ("Basics")]
    public string              npc_name             = string.Empty;
	public int					health               = 10;
	public float				decisionTime         = 5;
    public string               affiliation          = string.Empty;
    public List<string>         friendlyAffiliations = new List<string>();
    public List<string>         hostileAffiliations  = new List<string>();

    [Header ("Movement")]
	public MovementType			idleMovementType     = MovementType.Roam;
	public MovementType			activeMovementType   = MovementType.Chase;
    public float                movementSpeed        = 1;
    public MovementDirection    initialFacingDirection = MovementDirection.Down;

	[Header ("Damage / Shooting")]
	public int 					contactDamage	     = 1;
	public int					bulletDamage	     = 1;
    public float                fireRate             = 1;
    public float				bulletRange	         = 12;
	public bool 				canShoot             = false;
    public int                  bulletBounce         = 0;
	public float 				bulletKnockback      = 0;

	private StackingFSM 		brain                = new StackingFSM();
    private MovementDirection   facingDirection      = MovementDirection.Down;
    private Vector2              currentVelocity      = Vector2.zero;
    private Vector2              directionVelocity    = Vector2.zero;
	private float 				currentDecisionTime;
	private int 				currentDirection;

    /* VFX */
    public    float      invulverableTime        = 0.5f;
	public GameObject 	fluff;

    /* PRIVATES */
    private bool               _isAlive           = true;
    private bool               _canTakeDamage     = true;
	private bool 				hasCollided 	   = false;

	/* COMPONENTS */
	private Rigidbody2D 		body;
	private Animator 			_anim;
	private bool 				canUpdate = true;
	private float               _currentInvulnerableTime;
    private float               _currentControlTime;

    [Header("Spawning")]
	public bool					canSpawnEnemies      = false; //can this line of sight trigger spawning effect
	public GameObject[]         spawnedEnemies;
	public bool					spawnAllAtOnce       = true;
    public float                spawnEnemyRate       = 10;
	public bool 				canSpawnOnDeath;
	public Transform[] 			deathLoot;

	void Start () 
	{
		// Only Roam, Chase, Avoid and Diagonal add a behaviour; any other idle type leaves the
		// brain empty, so currentVelocity stays zero and the NPC never moves on its own.
		if(idleMovementType == MovementType.Roam)
		{
			brain.AddState(DoRoam);
		}
		else if(idleMovementType == MovementType.Chase)
		{
			brain.AddState(DoChase);
		}
		else if(idleMovementType == MovementType.Avoid)
		{
			brain.AddState(DoAvoid);
		}
		else if(idleMovementType == MovementType.Diagonal)
		{
			brain.AddState(DoDiagonalMove);
		}

		currentDecisionTime = decisionTime;
        facingDirection     = initialFacingDirection;
        // currentDirection is still 0 here, so the initial facing's code is used unchanged for
        // velocity, facing and sight.
        ChangeDirections(facingDirection);
		body				= GetComponent<Rigidbody2D>();

		body.constraints    = RigidbodyConstraints2D.FreezeRotation;
		body.gravityScale   = 0; //making this 0 not only makes it feel topdown, but also allows to jump over other things that are in the world

		_anim				= GetComponent<Animator>();
	}
	
	void Update () 
	{
        // Invulnerability and stun run as separate countdowns, both started by Damage.
        if(!_canTakeDamage)
        {
            _currentInvulnerableTime -= Time.deltaTime;

            if(_currentInvulnerableTime <= 0)
            {
                _canTakeDamage = true;
            }
        }

		// While stunned, neither the brain nor FixedUpdate touches velocity, so a knockback
		// impulse plays out under physics until _currentControlTime expires.
		if(canUpdate)
		{
			brain.Update();
		}
        else
        {
            _currentControlTime -= Time.deltaTime;

            if(_currentControlTime <= 0)
            {
                canUpdate = true;
            }
        }
	}

    void OnCollisionEnter2D(Collision2D coll)
    {
        // Only hits with relative speed above 10 units per second can hurt: any contact whose
        // otherCollider is tagged Armor cancels the whole hit, otherwise a UsableItem deals its
        // damage with no pushback.
        if(coll.relativeVelocity.magnitude > 10)
        {
            foreach(var contact in coll.contacts)
            {
                if(contact.otherCollider.gameObject.tag == "Armor")
                {
                    return;
                }
            }

            if(coll.gameObject.GetComponent<UsableItem>())
            {
                Damage(coll.gameObject.GetComponent<UsableItem>().damage, Vector2.zero);
            }
        }

        if(coll.gameObject.tag == "Wall")
        {
            // A wall zeroes the decision timer so Roam or Chase picks a new direction on the next
            // frame; Avoid and Diagonal never act on the timer, so they keep their direction.
            currentDecisionTime  = 0;
            return;
        }
    }

	void FixedUpdate()
	{
		if(canUpdate)
		{
			body.velocity = currentVelocity;
		}
	}

	/// <summary>
	/// Copies the chosen direction's velocity every frame and picks a random direction code 1 to 4
	/// each time decisionTime elapses; DoChase does the same.
	/// </summary>
	void DoRoam()
	{
		currentDecisionTime -= Time.deltaTime;

		currentVelocity      = directionVelocity;

		if(currentDecisionTime <= 0)
		{
			currentDecisionTime = decisionTime;
			ChangeDirections(Random.Range(1, 5)); //UP, DOWN, LEFT, RIGHT
		}

		_anim.SetFloat("Speed", currentVelocity.magnitude);
	}

	void DoChase()
	{
		currentDecisionTime -= Time.deltaTime;

		currentVelocity      = directionVelocity;

		if(currentDecisionTime <= 0)
		{
			currentDecisionTime = decisionTime;

			ChangeDirections(Random.Range(1, 5)); //UP, DOWN, LEFT, RIGHT
		}

		_anim.SetFloat("Speed", currentVelocity.magnitude);
	}

	/// <summary>
	/// Holds the direction chosen last; the timer counts down but this method never acts on it.
	/// </summary>
	void DoAvoid()
	{
		currentDecisionTime -= Time.deltaTime;

		currentVelocity      = directionVelocity;

		_anim.SetFloat("Speed", currentVelocity.magnitude);
	}

	void DoDiagonalMove()
	{
		currentDecisionTime -= Time.deltaTime;

		currentVelocity      = directionVelocity;

		_anim.SetFloat("Speed", currentVelocity.magnitude);
	}

    /// <summary>
    /// Each named direction maps to a fixed code, Up 1, Right 2, Down 3, Left 4, and Random picks
    /// one of the four.
    /// </summary>
    void ChangeDirections(MovementDirection direction)
	{
        if(direction == MovementDirection.Up)
        {
            ChangeDirections(1);
        }
        else if(direction == MovementDirection.Right)
        {
            ChangeDirections(2);
        }
        else if(direction == MovementDirection.Down)
        {
            ChangeDirections(3);
        }
        else if(direction == MovementDirection.Left)
        {
            ChangeDirections(4);
        }
        else
        {
            ChangeDirections(Random.Range(1, 5));
        }
    }

	void ChangeDirections(int direction)
	{
		// A request for the current direction moves on to the next code: current 2 and request 2
		// give 3 (down); current 4 and request 4 give 5, which moves up and is stored as 5, so a
		// later request of 4 is honoured.
		if(currentDirection == direction)
		{
			direction += 1;
		}

		if (direction == 1)
		{
			directionVelocity = Vector2.up * movementSpeed;
		}
		else if (direction == 2)
		{
			directionVelocity = Vector2.right * movementSpeed;
		}
		else if (direction == 3)
		{
			directionVelocity = Vector2.down * movementSpeed;
		}
		else if (direction == 4)
		{
			directionVelocity = Vector2.left * movementSpeed;
		}
		else // if weird number make it go back to up
		{
			directionVelocity = Vector2.up * movementSpeed;
		}

		//Flip the sprite so it looks like its facing the direction its going
		if(direction == 2) //face right
		{
			// Only horizontal moves change the yaw; up and down keep whichever side the sprite
			// last faced.
			FlipDirection(0);
		}
		else if(direction == 4) //faceing left
		{
			FlipDirection(180);
		}

		SetLineOfSightDirection(direction);
		currentDirection = direction;
	}

    /// <summary>
    /// Sets world yaw to 0 or 180 degrees, mirroring the sprite around the y axis rather than
    /// scaling it.
    /// </summary>
    void FlipDirection(float rotation)
    {
    	Vector3 eulers = transform.eulerAngles;
    	eulers.y = rotation;

    	transform.eulerAngles = eulers;
    }

	void SetLineOfSightDirection(int direction)
	{
		if(lineOfSight)
		{
			//Dont really know why, but up/down work good, left/right have to flip 
			if(direction == 2)
			{
				direction = 4;
			}
			else if(direction == 4)
			{
				direction = 2;
			}

			// Trace: up 1 gives 90 degrees, right becomes 4 giving 360, down gives 270 and left
			// becomes 2 giving 180, so CharacterSight's transform.right points along the travel
			// direction; code 5 gives 450, the same as up. Setting world rotation ignores the
			// parent's 0 or 180 yaw.
			lineOfSight.transform.rotation = Quaternion.Euler(Vector3.forward * (90 * direction));
		}
	}

	public void Damage(float damage, Vector2 pushback, float stunTime = 0)
	{
        //Only allow this to do something when its not dead + is actually able to take damage
		if(_isAlive && _canTakeDamage)
		{
            _currentInvulnerableTime = invulverableTime;
            // A stun of 0 still freezes control for 0.1 seconds.
            _currentControlTime      = stunTime != 0 ? stunTime : 0.1f;
			_canTakeDamage           = false;
			canUpdate                = false;
			// Damage is truncated toward zero: 2.7 removes 2 health and 0.5 removes none, though
			// invulnerability and stun still start.
			health                   -= (int)damage; //Let the player damage the npc

			CreateFluff();

			print("Damage: " + health);

			if(pushback != Vector2.zero)
			{
				// Waking the body makes a sleeping Rigidbody2D respond to the impulse.
				body.WakeUp();
				body.AddForce(pushback, ForceMode2D.Impulse);
			}
			
			if(health <= 0)
			{
				//die
				_isAlive = false;
				Dead();
			}
		}
	}

	void CreateFluff()
	{
		if(fluff == null)
			return;

		// The bound is drawn again on every pass, so between one and four copies spawn, but not
		// with equal chances.
		for(int i = 0; i < Random.Range(1, 5); i++)
		{
			Instantiate(fluff, transform.position, Quaternion.identity);
		}
	}

	/// <summary>
	/// Listeners run before Destroy, which Unity carries out at the end of the frame, so the object
	/// still exists during the event.
	/// </summary>
	void Dead()
	{
		if(OnNpcDead != null)
		{
			OnNpcDead();
		}
		
		Destroy(gameObject);
	}

	//FINITE STATE MACHINE
	public delegate void BrainState();

	/// <summary>
	/// A List used as a stack; unlike StackFSM, it runs and logs nothing when empty. RemoveState on
	/// an empty list throws, and RemoveAll clears every state.
	/// </summary>
	public class StackingFSM
	{
		List<BrainState> _updateState = new List<BrainState>();

		public void AddState(BrainState state)
		{
			// Skips only a duplicate of the top state; the same behaviour can appear lower in the
			// list.
			if (GetCurrentState() != state)
			{
				_updateState.Add(state);
			}
		}

		public void RemoveState()
		{
			_updateState.RemoveAt(_updateState.Count - 1);
		}

		public void RemoveAll()
		{
			_updateState.RemoveRange(0, _updateState.Count);
		}

		public BrainState GetCurrentState()
		{
			return _updateState.Count > 0 ? _updateState[_updateState.Count - 1] : null;
		}

		public void Update()
		{
			BrainState state = GetCurrentState();

			if (state != null)
			{
				state();
			}
		}
	}
}

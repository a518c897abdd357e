/*
 * Drives a 2D platform character through its Rigidbody2D. Update reads touch sessions and button
 * input, probes four border rectangles for floor and wall contact and updates the animator.
 * FixedUpdate then turns those flags into jump impulses, running impulses and ceiling rebounds.
 * Floor, ceiling and wall colliders that carry a Rigidbody2D are remembered each physics step,
 * together with the player's position in their local space, so the next step can carry the player
 * along as they move. Setup must come before Activate, which enables Update. Deaths, static traps,
 * goals and checkpoints are reported through the public Action callbacks.
 */
using RenvaTra.LogekForUnity;
using RenvaTra.MultiTouch;
using RenvaTra.ProgrammableValidation;
using Sequences;
using SonyPS4SavedGames;
using System;
using System.Collections.Generic;
using UnityEngine;
using RenvaTra.ChainReactions;

public class PlayerController : PVMonoBehaviour
{
    /// <summary>
    /// Layer names are looked up with LayerMask.NameToLayer; OnValidation asserts that the player
    /// and debris layers exist and moves this object onto the player layer.
    /// </summary>
    public const string PLAYER_LAYER = "Player";
    public const string DANGER_LAYER = "Dangerous";
    public const string TRIGGER_LAYER = "PlayerTriggers";
    public const string DEBRIS_LAYER = "Debris";

    // Crossfade timer
    const float CROSSFADE_DURATION = 0.0f;

    // Time window in which checking for grounded will continue even when airborne
    const float FOOT_MEMORY_TIME = 0.2f;

    // Time before player can jump again after jumping
    const float JUMP_MINIMUM_INTERVAL = 0.4f;

    // Animation states
    const string AIRBORN = "Airborn";
    /// <summary>
    /// These must match animator state names: IsName tests AIRBORN, and ResetPlayer cross-fades to
    /// IDLE.
    /// </summary>
    const string IDLE = "Idle";
    const string RUNNING = "Running";

    // Animation variables
    const string GROUNDED_BOOL = "Grounded";
    /// <summary>
    /// These must match the animator's parameter names.
    /// </summary>
    const string VERTICAL_VELOCITY_FLOAT = "VertVelocity";
    const string HORIZONTAL_VELOCITY_FLOAT = "HoriVelocity";

    /// <summary>
    /// Backed by flagPlacer's transform, so setting it moves the flag placer object; flagPlacer
    /// must be assigned, which OnValidation asserts.
    /// </summary>
    public Vector3 lastGroundedPos { get { return flagPlacer.transform.position; } private set { flagPlacer.transform.position = value; } }
    /// <summary>
    /// Transform of the collider last found under the feet; it keeps its value after the player
    /// leaves the ground.
    /// </summary>
    public Transform lastGroundedTransform { get; private set; }
    /// <summary>
    /// Its local x is mirrored by SetDirection, and Kill removes it from the follow camera.
    /// </summary>
    public Transform cameraTarget { get; private set; }

    /// <summary>
    /// Assigned at runtime from outside; it may stay null, and every use checks for that.
    /// </summary>
    [NonSerialized]
    public MinimapPlayer minimapRepresentation;

    /// <summary>
    /// Equipment is shown again by ResetPlayer and hidden by Kill.
    /// </summary>
    [SerializeField]
    private SwagInventory inventory;

    /// <summary>
    /// Set in Setup; Update reads Jump and Run from it, so Setup must run before Activate.
    /// </summary>
    private SWMDInput input;

    public FlagPlacer flagPlacer;

    /// <summary>
    /// Each callback is invoked only when non-null, and ClearCallbacks nulls all four; onCheckpoint
    /// receives the lives gained.
    /// </summary>
    public Action onDeath;
    public Action onGoalEnter;
    public Action onGoalExit;
    public Action<int> onCheckpoint;

    public float deathAnimationDuration;

    /// <summary>
    /// Target horizontal speed: ResolveMove adds an impulse of this times the multiplier minus the
    /// current x velocity, so on a body of mass 1 the x velocity becomes exactly this value times
    /// the multiplier.
    /// </summary>
    [SerializeField]
    private float constantForce;

    /// <summary>
    /// Upward impulse applied after vertical velocity is zeroed; with a mass of 2 and a value of
    /// 10, the jump starts at a vertical speed of 5.
    /// </summary>
    [SerializeField]
    private float jumpForce;

    /// <summary>
    /// Fraction of upward speed reversed on a ceiling hit: 6 up with 0.5 becomes 3 down.
    /// </summary>
    [SerializeField]
    private float headBouncyness;

    /// <summary>
    /// Seconds the lerp takes to pull the player horizontally onto a static trap before Kill runs.
    /// </summary>
    [SerializeField]
    private float dragToStaticTrapDuration;

    /// <summary>
    /// Inverted before each overlap query, so the probes see every layer not in this mask.
    /// </summary>
    [SerializeField]
    private LayerMask ignoreLayers;

    /// <summary>
    /// OnValidation replaces the serialized value with the AudioDeath child.
    /// </summary>
    [SerializeField]
    private PlayerAudio deathAudio;

    [SerializeField]
    private AudioClip audioCrushedByPlatforms;

    /// <summary>
    /// BloodSplat plays one clip at random from this array; an empty array plays none.
    /// </summary>
    [SerializeField]
    private AudioClip[] audioDeathClips;

    /// <summary>
    /// Collected in OnValidation, inactive children included; each one is synced on ResetPlayer.
    /// </summary>
    private SwagPlayerApperance[] apperances;
    /// <summary>
    /// Any entry left in a list counts as a held input in Update; Activate drops null, ended and
    /// cancelled sessions.
    /// </summary>
    public List<FingerSession> fingersAction = new List<FingerSession>();
    public List<FingerSession> fingersMovement = new List<FingerSession>();
    /// <summary>
    /// Room for several hits, so that GetColliderInArea can choose among all the colliders that an
    /// area touches.
    /// </summary>
    private Collider2D[] collisionHits = new Collider2D[8];

    /// <summary>
    /// Fetched from PlayerRig; CheckGrounded calls LandSFX on it when the player lands.
    /// </summary>
    public FootStepAudioPlayer footStepPlayer;

    public SequencePlayer sequenceSpawn { get; private set; }
    private Animator animator;

    /// <summary>
    /// False from Kill until ResetPlayer; it gates FixedUpdate, ResolveMove, Kill, traps and goals.
    /// </summary>
    private bool isAlive = true;
    /// <summary>
    /// True after Activate; false after Deactivate or once a static trap takes hold. UpdateMovement
    /// does nothing while it is false.
    /// </summary>
    private bool isUpdatingMovement;

    /// <summary>
    /// Scales forward run speed and, through SetAnimatorSpeed, animator playback.
    /// </summary>
    private float currentSpeedMultiplier = 1.0f;
    private float currentSpeedMultiplierBack = 1.0f;

    /// <summary>
    /// ResetCheckpoint returns the player to this checkpoint.
    /// </summary>
    private Checkpoint startCheckpoint;

    /// <summary>
    /// Cleared at the start of each UpdateMovement, set by TryJump and consumed by ResolveMove in
    /// the same physics step.
    /// </summary>
    private bool shouldJump;
    /// <summary>
    /// Set when the jump impulse is applied. TryJump refuses while it is set. CheckGrounded clears
    /// it once the feet leave the ground, or while grounded outside the airborne state.
    /// </summary>
    private bool jumpInitiated;
    /// <summary>
    /// With the 0.4 s interval, a jump at 3.0 s blocks the next one until 3.4 s.
    /// </summary>
    private float lastJumpTime;

    /// <summary>
    /// Refreshed each frame in Update; a contact blocks movement toward that side only.
    /// </summary>
    private bool hasSideCollisionRight;
    private bool hasSideCollisionLeft;

    /// <summary>
    /// Recomputed each physics step from the try flags and side contacts; they drive run impulses,
    /// facing, the minimap and the animator.
    /// </summary>
    private bool moving;
    private bool movingBack;

    /// <summary>
    /// Sampled in Update and read in FixedUpdate, which carries input across the two different
    /// update rates.
    /// </summary>
    private bool tryJump;
    private bool tryMove;
    private bool tryMoveBack;

    /// <summary>
    /// StartBounce sets these; ResolveMove ends the bounce after more than one physics step, once x
    /// speed drops below 1 or the feet touch ground.
    /// </summary>
    private bool bouncing;
    private int bounceFrames;

    /// <summary>
    /// Lets the step after run input is released zero the x velocity once, so the player stops
    /// instead of sliding.
    /// </summary>
    private bool wasMoving;

    /// <summary>
    /// Last collider each probe found, or null when nothing overlapped; the head probe is refreshed
    /// only by CheckCeilingHit in ResolveMove.
    /// </summary>
    private Collider2D footCollision;

    private Collider2D headCollision;

    private Collider2D rightCollision;
    
    private Collider2D leftCollision;

    /// <summary>
    /// Rigidbody2D on the touched collider, or null; used on the next physics step to carry the
    /// player with that terrain.
    /// </summary>
    private Rigidbody2D movingFloor;

    private Rigidbody2D movingCeiling;

    private Rigidbody2D movingWallRight;
    
    private Rigidbody2D movingWallLeft;

    /// <summary>
    /// The player's world position, and the same position in the terrain's local space, at the end
    /// of a step; the terrain's next transform maps the local point back to world space, and the
    /// difference is how far the terrain moved.
    /// </summary>
    private Vector3 activeGlobalFloorPoint;
    private Vector3 activeLocalFloorPoint;

    private Vector3 activeGlobalCeilingPoint;
    private Vector3 activeLocalCeilingPoint;

    private Vector3 activeGlobalWallPointRight;
    private Vector3 activeLocalWallPointRight;

    private Vector3 activeGlobalWallPointLeft;
    private Vector3 activeLocalWallPointLeft;

    /// <summary>
    /// Stored by Deactivate, restored by ActivatePhysics and zeroed by ResetPlayer.
    /// </summary>
    private Vector2 savedVelocity;

    /// <summary>
    /// Time.time of the last frame the feet touched something; TryJump uses it for the foot-memory
    /// window.
    /// </summary>
    private float lastGroundedCheck;

    /// <summary>
    /// The particle object is unparented when played so the splat stays in place; the local offset
    /// saved in OnValidation lets every splat be placed relative to the player.
    /// </summary>
    private ParticleSystem bloodSplatterParticles;
    private Vector3 bloodSplatterLocalStartPosition;

    /// <summary>
    /// A non-null value means activated; its Now is handed to moveChain as its time source.
    /// </summary>
    private SheTimeProvider sheTime;

    private SkinnedMeshRenderer characterRenderer;

    /// <summary>
    /// Timed events advanced from Update; static traps queue a drag followed by a kill here, and
    /// ResetPlayer clears it.
    /// </summary>
    private ChainReaction moveChain = new ChainReaction();

    /// <summary>
    /// Probe rectangles around the body that GetColliderInArea queries.
    /// </summary>
    private ColliderBorderArea colliderBorderDown;
    private ColliderBorderArea colliderBorderLeft;
    private ColliderBorderArea colliderBorderRight;
    private ColliderBorderArea colliderBorderUp;

    /// <summary>
    /// Set by EnterGoal and cleared by ExitGoal; while set it counts as run input.
    /// </summary>
    private bool forcedRunning;

    /// <summary>
    /// Its sceneName goes into the death reason string in Kill.
    /// </summary>
    LevelObject currentLevel;

    /// <summary>
    /// Disabled by Kill and re-enabled by ResetPlayer.
    /// </summary>
    BoxCollider2D boxCollider;
    PolygonCollider2D polyCollider;

    // Pause stuff
    float prePauseAnimatorSpeed;

    /// <summary>
    /// Gathers child components by path and asserts required references; the animator, probes,
    /// colliders and particles used elsewhere all come from here.
    /// </summary>
    protected override void OnValidation(RenvaTra.InCommon.OperationResultHandler pResultHandler)
    {
        AssertNotNull(inventory, "inventory");

        // Passing true also collects appearances on inactive children.
        apperances = GetComponentsInChildren<SwagPlayerApperance>(true);

        cameraTarget = GetElement<Transform>("*/CameraTarget");
        animator = GetElement<Animator>("*/PlayerRig");

        // The object is moved onto the layer only if the assert reports that the layer exists.
        if (AssertLayerExists(PLAYER_LAYER))
        {
            gameObject.layer = LayerMask.NameToLayer(PLAYER_LAYER);
        }

        AssertLayerExists(DEBRIS_LAYER);

        deathAudio = GetElement<PlayerAudio>("*/AudioDeath");
        boxCollider = GetElement<BoxCollider2D>();
        polyCollider = GetElement<PolygonCollider2D>();
        footStepPlayer = GetElement<FootStepAudioPlayer>("*/PlayerRig");

        AssertNotNull(flagPlacer, "flagPlacer");

        characterRenderer = GetElement<SkinnedMeshRenderer>("*/PlayerRig/Mesh");

        bloodSplatterParticles = GetElement<ParticleSystem>("*/Generic Blood Splat");
        // Recorded before BloodSplat unparents the particles, while the offset is still relative
        // to the player.
        bloodSplatterLocalStartPosition = bloodSplatterParticles.transform.localPosition;

        colliderBorderDown = GetElement<ColliderBorderArea>("ColliderAreas/CollisionBottom");
        colliderBorderLeft = GetElement<ColliderBorderArea>("ColliderAreas/CollisionLeft");
        colliderBorderRight = GetElement<ColliderBorderArea>("ColliderAreas/CollisionRight");
        colliderBorderUp = GetElement<ColliderBorderArea>("ColliderAreas/CollisionTop");

        sequenceSpawn = GetElement<SequencePlayer>("_Sequences/SequenceSpawn");
    }

    /// <summary>
    /// Pause and Resume must alternate: a second Pause before Resume would store 0 as the speed to
    /// restore. Only the animator is stopped here.
    /// </summary>
    public void Pause()
    {
        prePauseAnimatorSpeed = animator.speed;

        animator.speed = 0.0f;
    }

    public void Resume()
    {
        animator.speed = prePauseAnimatorSpeed;
    }

    /// <summary>
    /// Places the particles at the player's position plus the saved offset, detaches and plays
    /// them, then plays a random death clip and, if given, the extra sound as well.
    /// </summary>
    public void BloodSplat(AudioClip deathSound = null)
    {
        // Blood splatter
        if (bloodSplatterParticles != null)
        {
            bloodSplatterParticles.transform.position = transform.position + bloodSplatterLocalStartPosition;
            bloodSplatterParticles.transform.parent = null;
            bloodSplatterParticles.Play();
        }

        // Sound effect
        if (audioDeathClips.Length > 0)
            deathAudio.Play(audioDeathClips[UnityEngine.Random.Range(0, audioDeathClips.Length)]);

        if (deathSound != null)
            deathAudio.Play(deathSound);
    }

    /// <summary>
    /// The checkpoint passed here becomes the start checkpoint; SetCheckpoint fires onCheckpoint
    /// with 0 lives unless that checkpoint is already current.
    /// </summary>
    public void Setup(Checkpoint checkpoint, LevelObject currentLevel, SWMDInput input)
    {
        this.input = input;
        this.currentLevel = currentLevel;

        startCheckpoint = checkpoint;
        SetCheckpoint(startCheckpoint);
    }

    public Checkpoint currentCheckpoint { get; private set; }

    public string NameOfCurrentCheckpoint
    {
        get
        {
            if (currentCheckpoint == null)
            {
                return "N/A";
            }

            return currentCheckpoint.name;
        }
    }

    /// <summary>
    /// Setting the checkpoint that is already current returns early, so onCheckpoint fires once per
    /// change.
    /// </summary>
    public void SetCheckpoint(Checkpoint checkpoint, int livesGained = 0)
    {
        if (checkpoint == currentCheckpoint)
            return;

        currentCheckpoint = checkpoint;

        if (onCheckpoint != null)
            onCheckpoint(livesGained);
    }

    public bool IsCurrentCheckpoint(Checkpoint checkpoint)
    {
        return checkpoint == currentCheckpoint;
    }

    public void ClearCallbacks()
    {
        onCheckpoint = null;
        onDeath = null;
        onGoalExit = null;
        onGoalEnter = null;
    }

    /// <summary>
    /// Restores the state for a respawn. The checkpoint is reset first so the position below uses
    /// it. Terrain links are cleared so nothing carries the player over from the previous life.
    /// With no current checkpoint the position is left unchanged. isUpdatingMovement is untouched,
    /// so movement resumes only after Activate.
    /// </summary>
    public void ResetPlayer(bool resetCheckpoint = false)
    {
        if (resetCheckpoint)
            ResetCheckpoint();

        flagPlacer.ClearDissablers();

        for (int i = 0; i < apperances.Length; i++)
            apperances[i].Synch();

        movingFloor = null;
        movingCeiling = null;
        movingWallRight = null;
        movingWallLeft = null;

        activeGlobalFloorPoint = Vector3.zero;
        activeLocalFloorPoint = Vector3.zero;
        activeGlobalCeilingPoint = Vector3.zero;
        activeLocalCeilingPoint = Vector3.zero;
        activeGlobalWallPointRight = Vector3.zero;
        activeLocalWallPointRight = Vector3.zero;
        activeGlobalWallPointLeft = Vector3.zero;
        activeLocalWallPointLeft = Vector3.zero;

        // Undoes the kinematic body and disabled colliders that Kill left behind.
        GetComponent<Rigidbody2D>().isKinematic = false;

        boxCollider.enabled = true;
        polyCollider.enabled = true;

        savedVelocity = Vector2.zero;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;

        if (currentCheckpoint != null)
        {
            transform.position = currentCheckpoint.transform.position;
            transform.rotation = Quaternion.identity;
        }

        // Faces right, which also mirrors the camera target if needed.
        SetDirection(1);
        animator.CrossFade(IDLE, CROSSFADE_DURATION);

        moveChain.Clear();

        characterRenderer.GetComponent<Renderer>().enabled = true;
        isAlive = true;

        forcedRunning = false;
        moving = false;
        movingBack = false;

        animator.SetFloat(VERTICAL_VELOCITY_FLOAT, 0.0f);
        animator.SetFloat(HORIZONTAL_VELOCITY_FLOAT, 0.0f);

        inventory.ShowEquipment();
    }

    public void ResetCheckpoint()
    {
        currentCheckpoint = startCheckpoint;
    }

    /// <summary>
    /// True once Activate has supplied a time provider.
    /// </summary>
    public bool IsActivated()
    {
        return sheTime != null;
    }

    /// <summary>
    /// Hands the time provider to moveChain, drops stale finger sessions and restores the velocity
    /// saved by Deactivate.
    /// </summary>
    public void Activate(SheTimeProvider sheTimeProvider)
    {
        sheTime = sheTimeProvider;
        moveChain.timeProvider = sheTime.Now;

        isUpdatingMovement = true;

        CleanupInput(ref fingersMovement);
        CleanupInput(ref fingersAction);

        ActivatePhysics();
    }

    public void ActivatePhysics()
    {
        GetComponent<Rigidbody2D>().isKinematic = false;
        GetComponent<Rigidbody2D>().velocity = savedVelocity;
    }

    /// <summary>
    /// Velocity is saved before the body turns kinematic, so ActivatePhysics can restore it.
    /// </summary>
    public void Deactivate()
    {
        isUpdatingMovement = false;

        savedVelocity = GetComponent<Rigidbody2D>().velocity;
        GetComponent<Rigidbody2D>().isKinematic = true;
    }

    //Removes the null entries from the given input List
    private void CleanupInput(ref List<FingerSession> list)
    {
        // Iterates backward so RemoveAt does not shift entries that are not yet checked.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (list[i] == null || list[i].phase == TouchPhase.Ended || list[i].phase == TouchPhase.Canceled)
            {
                list.RemoveAt(i);
            }
        }
    }

    // Sets the speed multiplier of the character, which affects:
    //  - Movement speed
    //  - Animation speed
    public void SetAnimatorSpeed(float speedMultiplier)
    {
        // Stored even without an animator, so ResolveMove still scales run force.
        currentSpeedMultiplier = speedMultiplier;

        if (animator != null)
        {
            animator.speed = currentSpeedMultiplier;
        }
    }

    /// <summary>
    /// Per-frame half of the loop: samples input and probes contacts, leaving flags for
    /// FixedUpdate, then advances moveChain.
    /// </summary>
    void Update()
    {
        if (IsActivated() == false)
            return;

        // Any active finger session counts the same as a held button.
        tryJump = fingersAction.Count > 0 || input.Jump.IsPressed;
        tryMove = fingersMovement.Count > 0 || forcedRunning || input.Run.IsPressed;

        bool grounded = CheckGrounded();

        if (grounded)
        {
            // While grounded outside the airborne state, vertical speed is written here;
            // BlendAnimations writes it during airborne play.
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName(AIRBORN))
            {
                animator.SetFloat(VERTICAL_VELOCITY_FLOAT, GetComponent<Rigidbody2D>().velocity.y);
                // Both directions map to 1, so this parameter is 0 or 1 and carries no sign.
                animator.SetFloat(HORIZONTAL_VELOCITY_FLOAT, ((moving == true) ? 1.0f : ((movingBack == true) ? 1 : 0)));
            }
        }

        // Set after CheckGrounded, so CheckGrounded still sees last frame's value and can detect a
        // landing.
        animator.SetBool(GROUNDED_BOOL, grounded);

        hasSideCollisionRight = CheckSideCollisionRight();
        hasSideCollisionLeft = CheckSideCollisionLeft();

        moveChain.Update();
    }

    void FixedUpdate()
    {
        if (!isAlive)
            return;

        UpdateMovement();
    }

    /// <summary>
    /// Hands the visualizer beside the hero the values that it draws from.
    /// </summary>
    void OnDrawGizmos()
    {
        // Draws only when a PlayerVisualizer sits on the same object; left and right contact are
        // merged into one flag.
        PlayerVisualizer visualizer = GetComponent<PlayerVisualizer>();

        if (visualizer != null)
            visualizer.Visualize(footCollision != null, hasSideCollisionLeft || hasSideCollisionRight, colliderBorderLeft, colliderBorderRight, colliderBorderUp, colliderBorderDown, constantForce, currentSpeedMultiplier, jumpForce, ignoreLayers);
    }

    /// <summary>
    /// Refreshes footCollision and, on contact, records where and on what the player last stood. A
    /// jump that leaves the ground closes the foot-memory window: lastGroundedCheck becomes -0.2,
    /// so -0.2 + 0.2 = 0 and the window test Time.time &lt; 0 fails.
    /// </summary>
    private bool CheckGrounded()
    {
        footCollision = GetColliderInArea(colliderBorderDown);

        if (footCollision != null)
        {
            // The animator bool still holds last frame's value, so the landing sound plays only on
            // the frame of touchdown.
            if (!animator.GetBool(GROUNDED_BOOL))
                footStepPlayer.LandSFX();

            lastGroundedPos = transform.position;
            lastGroundedTransform = footCollision.transform;
            lastGroundedCheck = Time.time;

            if (jumpInitiated)
            {
                if (!animator.GetCurrentAnimatorStateInfo(0).IsName(AIRBORN))
                {
                    jumpInitiated = false;
                }
            }
        }
        else
        {
            if (jumpInitiated)
            {
                lastGroundedCheck = -FOOT_MEMORY_TIME;
                jumpInitiated = false;
            }
        }

        return footCollision != null;
    }

    private bool CheckCeilingHit()
    {
        headCollision = GetColliderInArea(colliderBorderUp);

        return (headCollision != null);
    }

    private bool CheckSideCollisionRight()
    {
        rightCollision = GetColliderInArea(colliderBorderRight);

        return (rightCollision != null);
    }
    
    private bool CheckSideCollisionLeft()
    {
        leftCollision = GetColliderInArea(colliderBorderLeft);

        return (leftCollision != null);
    }

    /// <summary>
    /// Queries up to eight overlaps on all layers outside ignoreLayers and prefers the collider
    /// whose Rigidbody2D moves fastest. A platform moving at 2 (squared 4) therefore wins over a
    /// still one (squared 0), and starting at -1 lets even a still body beat colliders without one.
    /// Without any rigidbody, the first hit is returned.
    /// </summary>
    private Collider2D GetColliderInArea(ColliderBorderArea area)
    {
        int ignore = ignoreLayers.value;
        ignore = ~ignore;   // flip to get what we are interested in, not what we need to ignore

        Rect rect = area.GetRect();
        int hitCount = Physics2D.OverlapAreaNonAlloc(rect.min, rect.max, collisionHits, ignore);

        if (hitCount == 0)
            return null;

        float bestVelocity = -1.0f;
        Collider2D bestCollider = null;

        for (int i = 0; i < hitCount; i++)
        {
            if (collisionHits[i].GetComponent<Rigidbody2D>() != null)
            {
                if (collisionHits[i].GetComponent<Rigidbody2D>().velocity.sqrMagnitude > bestVelocity)
                {
                    bestVelocity = collisionHits[i].GetComponent<Rigidbody2D>().velocity.sqrMagnitude;
                    bestCollider = collisionHits[i];
                }
            }
        }

        if (bestCollider != null)
        {
            return bestCollider;
        }

        if (hitCount > 0)
            return collisionHits[0];

        Debug.LogWarning("Why am I here...? I should never be here ;_;");
        return null;
    }

    /// <summary>
    /// Physics half of the loop. Terrain motion measured from last step's anchors is applied first,
    /// then input, movement and animation, and finally the anchors are taken again at the new
    /// position.
    /// </summary>
    public void UpdateMovement()
    {
        if (animator == null || isUpdatingMovement == false)
            return;

        // Apply movement that comes from moving terrain

        ResolveTerrainMovement(movingFloor, activeLocalFloorPoint, activeGlobalFloorPoint);
        // The ceiling passes move as false, so a moving ceiling never carries the player.
        ResolveTerrainMovement(movingCeiling, activeLocalCeilingPoint, activeGlobalCeilingPoint, false);

        ResolveTerrainMovement(movingWallLeft, activeLocalWallPointLeft, activeGlobalWallPointLeft);
        ResolveTerrainMovement(movingWallRight, activeLocalWallPointRight, activeGlobalWallPointRight);

        // Deal with input
        shouldJump = false;

        // Only marks the jump; ResolveMove applies it.
        if (tryJump == true)
            TryJump();

        // A contact on the right blocks only forward motion, and a contact on the left only
        // backward motion.
        moving = tryMove && !hasSideCollisionRight;
        movingBack = tryMoveBack && !hasSideCollisionLeft;

        if (minimapRepresentation != null && isAlive == true)
        {
            minimapRepresentation.SetState((moving || movingBack) ? MinimapPlayer.State.Run : MinimapPlayer.State.Idle);
        }

        ResolveMove();

        // Animation stuff
        BlendAnimations();

        // Update active moving terrain and where the player rests on whichever it is
        FindMovingFloor();
        // Anchors are recorded after ResolveMove, so next step's difference measures terrain
        // motion alone.
        if (movingFloor != null)
        {
            activeGlobalFloorPoint = transform.position;
            activeLocalFloorPoint = movingFloor.transform.InverseTransformPoint(transform.position);
        }

        FindMovingCeiling();
        if (movingCeiling != null)
        {
            activeGlobalCeilingPoint = transform.position;
            activeLocalCeilingPoint = movingCeiling.transform.InverseTransformPoint(transform.position);
        }

        FindMovingWallRight();
        if (movingWallRight != null)
        {
            activeGlobalWallPointRight = transform.position;
            activeLocalWallPointRight = movingWallRight.transform.InverseTransformPoint(transform.position);
        }

        FindMovingWallLeft();
        if (movingWallLeft != null)
        {
            activeGlobalWallPointLeft = transform.position;
            activeLocalWallPointLeft = movingWallLeft.transform.InverseTransformPoint(transform.position);
        }
    }

    /// <summary>
    /// Maps the stored local point through the terrain's current transform; a platform that moved
    /// 0.5 right since last step gives a translation of (0.5, 0, 0). Each axis is multiplied by
    /// lossyScale before Translate. The world displacement is returned as a Vector2, which drops z.
    /// </summary>
    private Vector2 ResolveTerrainMovement(Rigidbody2D movingTerrain, Vector3 activeLocalTerrainPoint, Vector3 activeGlobalTerrainPoint, bool move = true)
    {
        if (movingTerrain != null)
        {
            Vector3 newGlobalPoint = movingTerrain.transform.TransformPoint(activeLocalTerrainPoint);
            Vector3 translate = newGlobalPoint - activeGlobalTerrainPoint;

            if (move && translate != Vector3.zero)
                transform.Translate(new Vector3(translate.x * transform.lossyScale.x, translate.y * transform.lossyScale.y, translate.z * transform.lossyScale.z));

            return translate;
        }

        return Vector2.zero;
    }

    private void BlendAnimations()
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName(AIRBORN) && !animator.GetBool(GROUNDED_BOOL))
            animator.SetFloat(VERTICAL_VELOCITY_FLOAT, GetComponent<Rigidbody2D>().velocity.y);

        animator.SetFloat(HORIZONTAL_VELOCITY_FLOAT, ((moving == true) ? 1.0f : ((movingBack == true) ? 1 : 0)));
    }

    /// <summary>
    /// A collider without a Rigidbody2D yields null, so static ground never carries the player.
    /// </summary>
    private void FindMovingFloor()
    {
        if (footCollision != null)
            movingFloor = footCollision.GetComponent<Rigidbody2D>();
        else
            movingFloor = null;
    }

    private void FindMovingCeiling()
    {
        if (headCollision != null)
            movingCeiling = headCollision.GetComponent<Rigidbody2D>();
        else
            movingCeiling = null;
    }

    private void FindMovingWallRight()
    {
        if (rightCollision != null)
            movingWallRight = rightCollision.GetComponent<Rigidbody2D>();
        else
            movingWallRight = null;
    }

    private void FindMovingWallLeft()
    {
        if (leftCollision != null)
            movingWallLeft = leftCollision.GetComponent<Rigidbody2D>();
        else
            movingWallLeft = null;
    }

    /// <summary>
    /// Needs no pending jump, 0.4 s since the last jump, and either grounded or within 0.2 s of the
    /// last contact: after leaving a ledge at 5.00 s, a press at 5.15 s jumps but one at 5.25 s
    /// does not.
    /// </summary>
    private void TryJump()
    {
        if (jumpInitiated == false &&
            Time.time - lastJumpTime >= JUMP_MINIMUM_INTERVAL && 
            (animator.GetBool(GROUNDED_BOOL) || (Time.time < (lastGroundedCheck + FOOT_MEMORY_TIME))))
        {
            shouldJump = true;
        }
    }

    /// <summary>
    /// Clears velocity so the bounce is independent of prior motion; ForceMode2D.Force is applied
    /// once here, for a single physics step.
    /// </summary>
    public void StartBounce(Vector2 force)
    {
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        GetComponent<Rigidbody2D>().AddForce(force, ForceMode2D.Force);

        bouncing = true;
        bounceFrames = 0;
    }

    /// <summary>
    /// Also clears wasMoving, so the step after a bounce does not zero x velocity.
    /// </summary>
    private void StopBounce()
    {
        bouncing = false;
        wasMoving = false;
    }

    /// <summary>
    /// Applies a pending jump, ends bounces, runs in the chosen direction and rebounds off
    /// ceilings, in that order.
    /// </summary>
    private void ResolveMove()
    {
        if (!isAlive)
            return;

        Vector2 vel = GetComponent<Rigidbody2D>().velocity;

        if (shouldJump == true)
        {
            // Zeroing vertical speed first makes jump height independent of how fast the player
            // was falling.
            vel.y = 0.0f;
            GetComponent<Rigidbody2D>().velocity = vel;

            GetComponent<Rigidbody2D>().AddForce(Vector2.up * jumpForce, ForceMode2D.Impulse);
            // Re-read so the later velocity write keeps the impulse.
            vel = GetComponent<Rigidbody2D>().velocity;

            jumpInitiated = true;
            lastJumpTime = Time.time;
        }

        GetComponent<Rigidbody2D>().velocity = vel;
        
        if (bouncing == true)
        {
            bounceFrames++;

            // The step right after StartBounce never ends the bounce, giving the force time to
            // act.
            if (bounceFrames > 1)
            {
                if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) < 1.0f)
                {
                    StopBounce();
                }
            }
        }

        // Stop on the way too slow, to catch very last frame(s) of deceleration right beond the for-real-stop-boundry
        if (bouncing == false || (footCollision != null && bounceFrames > 1))
        {
            // Run control applies when not bouncing, or when the player has landed after a bounce.
            if (bouncing == true)
            {
                StopBounce();
            }
            else if (wasMoving == true)
            {
                wasMoving = false;
                vel.x = 0.0f;
                GetComponent<Rigidbody2D>().velocity = vel;
            }

            if (moving == true)
            {
                wasMoving = true;

                // With constantForce 8, multiplier 1 and x speed 3, the impulse is 5, which on
                // mass 1 yields x speed 8.
                Vector2 actualForce = ((Vector2.right * constantForce) * currentSpeedMultiplier) - (GetComponent<Rigidbody2D>().velocity.x * Vector2.right);
                GetComponent<Rigidbody2D>().AddForce(actualForce, ForceMode2D.Impulse);
                vel = GetComponent<Rigidbody2D>().velocity;
                SetDirection(1);
            }
            else if (movingBack == true)
            {
                wasMoving = true;

                Vector2 actualForce = ((Vector2.right * constantForce) * currentSpeedMultiplierBack) - (GetComponent<Rigidbody2D>().velocity.x * Vector2.right);
                GetComponent<Rigidbody2D>().AddForce(-actualForce, ForceMode2D.Impulse);
                vel = GetComponent<Rigidbody2D>().velocity;
                SetDirection(-1);
            }
        }

        // Only upward motion is reversed; a player already falling keeps their velocity.
        if (CheckCeilingHit())
        {
            float prevY = vel.y;

            if (vel.y > 0.0f)
            {
                vel.y = -vel.y * headBouncyness;
            }

            if (prevY != vel.y)
                GetComponent<Rigidbody2D>().velocity = vel;
        }
    }

    /// <summary>
    /// Writes localScale as (±1, 1, 1), replacing any other scale. The camera target's local x is
    /// mirrored to keep it ahead of the facing: facing left turns 2 into -2.
    /// </summary>
    private void SetDirection(int direction)
    {
        if (direction == transform.localScale.x)
            return;

        transform.localScale = new Vector3(direction, 1, 1);

        if ((cameraTarget.localPosition.x < 0.0f) != direction < 0)
        {
            Vector3 pos = cameraTarget.localPosition;
            pos.x *= -1.0f;
            cameraTarget.localPosition = pos;
        }
    }

    /// <summary>
    /// Runs once per life. It freezes the body, disables colliders, removes the camera target and
    /// plays the splat. onDeath runs while isAlive is still true; a GameRoot must exist in the
    /// scene.
    /// </summary>
    public void Kill(string killedBy, AudioClip deathSound)
    {
        if (isAlive == false)
        {
            return;
        }

        GetComponent<Rigidbody2D>().isKinematic = true;
        boxCollider.enabled = false;
        polyCollider.enabled = false;

        string fullDeathReason = String.Format("{0} trap {1}", currentLevel.sceneName, killedBy);

        GameObject.FindObjectOfType<GameRoot>().followCamera.RemoveTarget(cameraTarget);

        BloodSplat(deathSound);

        if (onDeath != null)
            onDeath();

        isAlive = false;
        
        if (minimapRepresentation != null)
        {
            minimapRepresentation.SetState(MinimapPlayer.State.Die);
        }
        
        inventory.HideEquipment();
    }

    /// <summary>
    /// Stops player movement, notifies the trap and replaces any queued chain with a lerp onto the
    /// trap's x, keeping y. Kill runs, with the string from GetGoogleKey, when the lerp ends;
    /// Update's moveChain.Update drives both.
    /// </summary>
    public void EnterStaticTrap(AbstractTrapStatic staticTrap, AudioClip deathSound)
    {
        if (isAlive == false)
        {
            return;
        }

        isUpdatingMovement = false;
        
        staticTrap.OnActivatedStart();

        moveChain.Clear();
        moveChain.Add(new ChainReactionLerpEvent<Vector2>(transform.position, new Vector3(staticTrap.transform.position.x, transform.position.y, transform.position.z), dragToStaticTrapDuration, Vector2.Lerp, (x) =>
        {
            transform.position = x;
        }));
        moveChain.AddAction(() =>
        {
            Kill(staticTrap.GetGoogleKey(), deathSound);
        });
    }

    /// <summary>
    /// Forced running starts only when an onGoalEnter callback is registered.
    /// </summary>
    public void EnterGoal()
    {
        if (isAlive == false)
            return;
        
        if (onGoalEnter != null)
        {
            onGoalEnter();
            forcedRunning = true;
        }
    }

    /// <summary>
    /// Clears forced running even when no onGoalExit callback is registered.
    /// </summary>
    public void ExitGoal()
    {
        if (isAlive == false)
            return;
        
        forcedRunning = false;

        if (onGoalExit != null)
            onGoalExit();
    }
}

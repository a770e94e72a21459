/*
 * Runs one fighting unit each frame. Initialize loads stats from StrategyGameData by type and id,
 * sets layers and the enemy side-collision mask, then InitMovement gathers the Movement components
 * in children and makes the ground movement active. DoUpdate decides which Movement has control: a
 * wanted attack first, then a movement matching State, then a ground or air fallback. It then
 * applies foot and side raycast collisions, runs the active movement, copies its animation state
 * (which raises ChangeAnimationState) and applies knockback. Position changes made here go through
 * Translate, which clamps x to the camera's screen limits. DoUpdate relies on the fields
 * Initialize sets.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZendaRa.StrategyGameKit
{
    public class Character : MonoBehaviour, IMob, IStrategy
    {
        /// <summary>
        /// Copied into currentFacingDirection in InitMovement. The Range allows 0, and
        /// LastFacedDirection reports 0 as 1.
        /// </summary>
        [Range(-1f, 1f)]
        public int startFacingDirection = 1;

        [Header("Interactions")]
        public bool continueMovementOnFall;
        /// <summary>
        /// When true, InitMovement caches the transforms of every Collider2D in children, and
        /// SwitchDirection mirrors their x scale.
        /// </summary>
        public bool switchCollidersOnDirectionChange;

        /// <summary>
        /// The terminal velocity of your character (only used inside his class, you can assign to it fron another script)
        /// </summary>
        [HideInInspector] public float terminalVelocity = -15f;

        /// <summary>
        /// Gravity of the character (only used inside his class, you can assign to it fron another script)
        /// </summary>
        [HideInInspector] public float customGravity = -15f;

        [Space(10)]
        [Header("Collisions")]
        public LayerMask geometryLayerMask;

        /// <summary>
        /// Overwritten by Initialize with the other team's layer, so the side casts only hit
        /// opponents.
        /// </summary>
        public LayerMask sideLayerMask;

        /// <summary>
        /// Default animation state (state that the character will play when it's not doing anything)
        /// </summary>
        public AnimationState defaultAnimationState;

        /// <summary>
        /// Variable that let you enable or disable gravity logic for this character(only used inside his class, you can assign to it fron another script)
        /// </summary>
        [HideInInspector] public bool characterCanFall;

        /// <summary>
        /// The character's feet size on the Y axis, used to know if he should be falling or not
        /// </summary>
        [HideInInspector] public float feetHeight;

        /// <summary>
        /// The distance raycasted on the Y Axis to know if the character it's on grounder or falling.
        /// </summary>
        [HideInInspector] public float groundedLookAhead;

        [HideInInspector] public float feetWidth;
        /// <summary>
        /// Like characterCanFall, this must be set before InitMovement, which creates the side
        /// casters only when it is true.
        /// </summary>
        [HideInInspector] public bool detectSideCollisions;
        /// <summary>
        /// Vertical offset used only by RightSidesPosition.
        /// </summary>
        [HideInInspector] public float sideHeight;
        /// <summary>
        /// Half-width used by both side casters: positive to the right, negative to the left.
        /// </summary>
        [HideInInspector] public float sideWidth;
        
        /// <summary>
        /// Rebuilt by InitMovement and cleared by Reset. ApplySideCollisions sets the horizontal
        /// part to None when a side is blocked.
        /// </summary>
        public CharacterMoveDirection moveDirection;

        protected Transform myTransform;

        /// <summary>
        /// Backing field of the AnimationState property. The setter raises the change event before
        /// storing the new value.
        /// </summary>
        protected AnimationState animationState;

        protected string overrideState;
        /// <summary>
        /// A single instance reused for every change event, so listeners see its values replaced on
        /// the next change.
        /// </summary>
        protected AnimationEventArgs animationEventArgs;
        protected DamageInfoEventArgs damageEventArgs;
        public event EventHandler<AnimationEventArgs> ChangeAnimationState;
        /// <summary>
        /// Direction of where the character is facing
        /// </summary>
        protected int currentFacingDirection;

        protected Transform[] collidersForSwitching;

        protected NoAllocationSmartcast footCollider;
        protected NoAllocationSmartcast rightSideCollider;
        protected NoAllocationSmartcast leftSideCollider;
        /// <summary>
        /// Extra cast distance beyond sideWidth for both side casters.
        /// </summary>
        protected const float DefaultSideLookAhead = 0.05f;
        protected bool grounded;
        protected Character currentTarget;

        protected int animationPriority;

        /// <summary>
        /// Each slot holds the first component of that type found in children during InitMovement.
        /// </summary>
        protected Movement deathMovement;
        protected GroundMovement groundMovement;
        protected Movement airMovement;
        protected BlastUpMovement blastUpMovement;
        protected DamageMovement damageMovement;

        /// <summary>
        /// The movement that runs DoMove this frame. InitMovement starts it at groundMovement.
        /// </summary>
        protected Movement activeMovement;
        /// <summary>
        /// Non-null while an attack holds control. It blocks another attack from starting and is
        /// cleared by FinishedAttack.
        /// </summary>
        protected Movement activeAttack;

        protected Movement[] movements;
        protected Attacks attacks;

        protected bool Active = true;
        protected float blood;
        private BloodPanel bloodPanel;
        /// <summary>
        /// 击退的距离
        /// </summary>
        private float pushDistance;
        /// <summary>
        /// 击退的速度
        /// </summary>
        private float pushSpeed;

        public BlastUpMovement BlastUpMovement
        {
            get { return blastUpMovement; }
        }

        public DamageMovement DamageMovement
        {
            get { return damageMovement; }
        }

        public Attacks Attacks
        {
            get { return attacks; }
        }

        public event EventHandler<EventArgs> SwitchFaceDireciton;

        /// <summary>
        /// Re-sends the last event arguments unchanged, for example to replay the current state to
        /// a new listener.
        /// </summary>
        public virtual void OnChangeAnimationState()
        {
            if (ChangeAnimationState != null)
            {
                ChangeAnimationState(this, animationEventArgs);
            }
        }

        public virtual void OnSwitchDirection()
        {
            if (SwitchFaceDireciton != null)
            {
                SwitchFaceDireciton(this, null);
            }
        }

        /// <summary>
        /// The shared arguments are refilled only when there is a listener. With none, they keep
        /// the old values.
        /// </summary>
        protected virtual void OnChangeAnimationState(AnimationState state, AnimationState previousState)
        {
            if (ChangeAnimationState != null)
            {
                animationEventArgs.UpdateAnimationEventArgs(state, previousState);
                ChangeAnimationState(this, animationEventArgs);
            }
        }

        /// <summary>
        /// Reference to the heroe's transform
        /// </summary>
        public virtual Transform Transform
        {
            get { return myTransform; }
        }

        /// <summary>
        /// Comes from the active movement, not from currentFacingDirection.
        /// </summary>
        public virtual int FacingDirection
        {
            get
            {
                return activeMovement.FacingDirection;
            }
        }

        /// <summary>
        /// Type of animation the heroe has currently
        /// </summary>
        public virtual AnimationState AnimationState
        {
            get { return animationState; }
            set
            {
                // Assigning the same state raises nothing. The event is raised before the field
                // changes, so listeners read the old state from the property and the new one from
                // the arguments.
                if (value != animationState)
                {
                    OnChangeAnimationState(value, animationState);
                    animationState = value;
                }
            }
        }

        /// <summary>
        /// Variable that stores hero's velocity
        /// </summary>
        public virtual Vector2 Velocity { get; set; }

        /// <summary>
        /// Variable that stores hero's previous velocity
        /// </summary>
        public virtual Vector2 PreviousVelocity { get; set; }

        /// <summary>
        /// Variable that stores hero's state
        /// </summary>
        public virtual CharacterState State { get; set; }

        /// <summary>
        /// Variable that stores the last direction that the hero was facing (1 = right, -1 = left)
        /// </summary>
        public virtual int LastFacedDirection
        {
            // An unset direction of 0 is reported as 1, so callers always get 1 or -1.
            get { return currentFacingDirection != 0 ? currentFacingDirection : 1; }
            set { currentFacingDirection = value; }
        }

        public virtual Vector3 RightSidesPosition
        {
            // The point sideWidth ahead in the facing direction and sideHeight up. For example,
            // facing -1 with sideWidth 0.5 and sideHeight 1 gives position + (-0.5, 1, 0).
            get { return transform.position + new Vector3(LastFacedDirection * sideWidth, sideHeight, 0f); }
        }

        /// <summary>
        /// Is the hero on grounded
        /// </summary>
        public virtual bool Grounded
        {
            get { return grounded; }
        }

        /// <summary>
        /// Ground's GameObject layer 
        /// </summary>
        public virtual int GroundLayer { get; protected set; }

        /// <summary>
        /// Gravity that the heroe has (how fast he falls if he's off ground)
        /// </summary>
        public virtual float Gravity
        {
            get { return customGravity; }
        }

        public virtual Movement CurrentMovement
        {
            get
            {
                return activeMovement;
            }
        }

        public virtual float Friction { get; set; }

        public virtual Transform CurrentTargetTransform
        {
            get
            {
                if (currentTarget == null)
                    return null;
                return currentTarget.transform;
            }
        }

        public virtual Character CurrentTarget
        {
            get
            {
                return currentTarget;
            }
        }

        public virtual string CharacterId { get; set; }
        public virtual float MaxBlood { get; set; }

        public virtual float Blood
        {
            get { return blood; }
            set
            {
                // The value is stored without clamping and shown on the BloodPanel only when one
                // was found.
                blood = value;
                if (bloodPanel)
                {
                    bloodPanel.ChangeBlood(blood,MaxBlood);
                }
            }
        }

        public virtual CharacterType CharacterType { get; set; }
        public virtual float DefenceValue { get; set; }
        public virtual float AttackValue { get; set; }
        public virtual CharacterData CharacterData { get; set; }
        public virtual AnimationBridge AnimationBridge { get; set; }
        public virtual int SortingOrder { get; set; }


        private void Update()
        {
            DoUpdate();
        }

        /// <summary>
        /// Player and Opponent load CharacterData from their own dictionaries, and an unknown id
        /// throws KeyNotFoundException. For any other type nothing is loaded here, so CharacterData
        /// must already be set before the stats are read from it.
        /// </summary>
        public virtual void Initialize(CharacterType characterType, string characterId)
        {
            this.CharacterType = characterType;
            CharacterId = characterId;
            
            if (characterType == CharacterType.Player)
            {
                CharacterData = StrategyGameData.Instance.characterDataConfig.characterDataDictionary[CharacterId];
                // A mask with only the Opponent layer bit set, so a player's side casts hit
                // enemies.
                sideLayerMask = (1 << LayerMask.NameToLayer("Opponent"));
            }
            else if (characterType == CharacterType.Opponent)
            {
                CharacterData = StrategyGameData.Instance.characterDataConfig.opponentDataDictionary[CharacterId];
                sideLayerMask = (1 << LayerMask.NameToLayer("Player"));
            }
            
            MaxBlood = CharacterData.MaxBlood;
            Blood = MaxBlood;
            DefenceValue = CharacterData.DefenceValue;
            AttackValue = CharacterData.AttackValue;

            if (this.CharacterType == CharacterType.Player)
            {
                Utility.SetLayerId(transform, LayerMask.NameToLayer("Player"));
                gameObject.name = "Player" + CharacterId;
            }
            else
            {
                // Every type other than Player is given the Opponent layer and name.
                Utility.SetLayerId(transform, LayerMask.NameToLayer("Opponent"));
                gameObject.name = "Opponent" + CharacterId;
            }
            
            bloodPanel = GetComponent<BloodPanel>();

            // InitMovement runs last because it reads CharacterData.speed.
            InitMovement();
        }
        
        protected virtual void InitMovement()
        {
            moveDirection = new CharacterMoveDirection();
            myTransform = transform;

            movements = GetComponentsInChildren<Movement>();

            // The first match of each type fills its slot, and later duplicates are ignored for
            // the slots. Every movement, duplicates included, still gets Init(this).
            for (int i = 0; i < movements.Length; i++)
            {
                if (movements[i] is Attacks && attacks == null)
                {
                    attacks = (Attacks) movements[i];
                }

                if (movements[i] is DeathMovement && deathMovement == null)
                {
                    deathMovement = movements[i];
                }

                if (movements[i] is GroundMovement && groundMovement == null)
                {
                    groundMovement = (GroundMovement) movements[i];
                }

                if (movements[i] is AirMovement && airMovement == null)
                {
                    airMovement = movements[i];
                }

                if (movements[i] is BlastUpMovement && blastUpMovement == null)
                {
                    blastUpMovement = (BlastUpMovement) movements[i];
                }

                if (movements[i] is DamageMovement && damageMovement == null)
                {
                    damageMovement = (DamageMovement) movements[i];
                }

                movements[i].Init(this);
            }

            activeAttack = null;
            // A GroundMovement is required, because its speed is set on the next line.
            activeMovement = groundMovement;
            groundMovement.speed = CharacterData.speed;
            
            #region others

            // Both states start as NONE, so the first real change reports NONE as the previous
            // state.
            animationEventArgs = new AnimationEventArgs(AnimationState.NONE, AnimationState.NONE);
            damageEventArgs = new DamageInfoEventArgs();
            currentFacingDirection = startFacingDirection;

            if (switchCollidersOnDirectionChange)
            {
                collidersForSwitching = GetComponentsInChildren<Collider2D>().Select(c => c.transform).ToArray();
            }
            
            if (characterCanFall)
            {
                footCollider = new NoAllocationSmartcast();
                footCollider.Mob = this;
                footCollider.RaycastType = MyRaycastType.FOOT;
                footCollider.Extent = new Vector3(feetWidth, feetHeight);
                footCollider.Transform = transform;
                footCollider.LayerMask = geometryLayerMask;
                footCollider.LookAhead = groundedLookAhead;
            }

            if (detectSideCollisions)
            {
                rightSideCollider = new NoAllocationSmartcast();
                rightSideCollider.Mob = this;
                rightSideCollider.RaycastType = MyRaycastType.SIDE_RIGHT;
                rightSideCollider.Extent = new Vector3(sideWidth, 0f);
                rightSideCollider.Transform = transform;
                rightSideCollider.LayerMask = sideLayerMask;
                rightSideCollider.LookAhead = DefaultSideLookAhead;

                leftSideCollider = new NoAllocationSmartcast();
                leftSideCollider.Mob = this;
                leftSideCollider.RaycastType = MyRaycastType.SIDE_LEFT;
                leftSideCollider.Extent = new Vector3(-sideWidth, 0f);
                leftSideCollider.Transform = transform;
                leftSideCollider.LayerMask = sideLayerMask;
                leftSideCollider.LookAhead = DefaultSideLookAhead;
            }

            #endregion
            
        }

        /// <summary>
        /// The order matters. Control is chosen before collisions, collisions run before the active
        /// movement moves, and the animation is read from the movement that just ran.
        /// </summary>
        protected virtual void DoUpdate()
        {
            // STANDSTILL skips control changes, collisions, movement and knockback, and only
            // forces the NONE animation.
            if (State == CharacterState.STANDSTILL)
            {
                AnimationState = AnimationState.NONE;
                return;
            }

            // Saved before anything this frame changes Velocity.
            PreviousVelocity = Velocity;

            TransitionMovementControl();

            if (characterCanFall)
            {
                DoFeetCollisions();
            }

            if (detectSideCollisions)
            {
                ApplySideCollisions();
            }

            activeMovement.DoMove();

            animationPriority = activeMovement.AnimationPriority;

            AnimationState = activeMovement.AnimationState;

            // Knockback runs after the movement, so it adds to whatever the movement did this
            // frame.
            if (pushDistance > 0)//被击退
            {
                DoPush();
            }
        }

        /// <summary>
        /// Chooses the movement with control in three phases: start a wanted attack, let the active
        /// movement keep control, then switch to the movement matching State. If the active
        /// movement is missing or disabled, it falls back to ground or air.
        /// </summary>
        protected virtual void TransitionMovementControl()
        {
            for (int i = 0; i < movements.Length; i++)
            {
                // Only enabled attacks are checked, and only while no attack is in progress and
                // State is GROUND or DEFAULT. The first attack that wants to fire wins.
                if (movements[i].enabled && movements[i] is Attacks && activeAttack == null)
                {
                    if (State == CharacterState.GROUND || State == CharacterState.DEFAULT)
                    {
                        if (((Attacks) movements[i]).WantsAttack())
                        {
                            // Reset runs before Attack, clearing velocity and input, setting State
                            // to DEFAULT and re-enabling the hurtbox.
                            Reset();
                            ((Attacks) movements[i]).Attack();
                            // activeAttack is set only when control actually passes to this
                            // attack.
                            if (activeMovement != movements[i])
                            {
                                activeMovement.LosingControl();
                                movements[i].GainingControl();
                                activeMovement = movements[i];
                                activeAttack = movements[i];
                            }

                            break;
                        }
                    }
                }
            }

            if (activeMovement != null && activeMovement.enabled)
            {
                // The active movement can keep control, and then no other switching happens this
                // frame.
                if (activeMovement.ForceMaintainControl())
                {
                    return;
                }
            }

            for (int i = 0; i < movements.Length; i++)
            {
                // Attacks never take control here. If the current movement's LosingControl returns
                // true, the switch is abandoned for this frame. When several movements match, each
                // one takes control in turn, so the last match in the array ends up active.
                if (State == movements[i].characterState && !(movements[i] is Attacks) && activeMovement != movements[i])
                {
                    if (activeMovement.LosingControl())
                        return;
                    movements[i].GainingControl();
                    activeMovement = movements[i];
                }
            }

            if (activeMovement == null || !activeMovement.enabled)
            {
                if (grounded)
                {
                    // Grounded and not rising gives ground movement, while rising or airborne
                    // falls through to air movement.
                    if (Velocity.y <= 0)
                    {
                        if (activeMovement == groundMovement)
                            return;
                        activeMovement.LosingControl();
                        groundMovement.GainingControl();
                        activeMovement = groundMovement;
                        return;
                    }
                }
                if (activeMovement == airMovement)
                    return;
                activeMovement.LosingControl();
                airMovement.GainingControl();
                activeMovement = airMovement;
            }
        }

        /// <summary>
        /// Makes you heroe change direction
        /// </summary>
        protected virtual void SwitchColliders()
        {
            for (int i = 0; i < collidersForSwitching.Length; i++)
            {
                // Only the x scale sign changes, for example (1, 1, 1) becomes (-1, 1, 1).
                collidersForSwitching[i].localScale = new Vector3(-collidersForSwitching[i].localScale.x , collidersForSwitching[i].localScale.y , collidersForSwitching[i].localScale.z);
            }
        }

        protected virtual void DoFeetCollisions()
        {
            if (characterCanFall)
            {
                ApplyFeetCollisions();
                // Gravity is applied only when the foot cast just reported no ground.
                if (!grounded)
                {
                    ApplyGravity();
                }
            }
        }
        
        public virtual void SwitchDirection()
        {
            // The facing value flips even when DAMAGED, DEAD or not yet initialized. Only the
            // collider flip, the movement updates and the event are skipped then.
            currentFacingDirection *= -1;
            
            if (State == CharacterState.DAMAGED || State == CharacterState.DEAD || movements == null)
            {
                return;
            }

            if (switchCollidersOnDirectionChange)
            {
                SwitchColliders();
            }

            for (int i = 0; i < movements.Length; i++)
            {
                movements[i].SwitchDirection();
            }

            OnSwitchDirection();
        }
        
        public virtual void Reset()
        {
            moveDirection.Reset();
            State = CharacterState.DEFAULT;
            SetVelocityX(0);
            SetVelocityY(0);

            // The hurtbox collider is turned back on if one exists in children.
            CharacterHurtBox hurtBox = gameObject.GetComponentInChildren<CharacterHurtBox>();
            if (hurtBox != null && hurtBox.GetComponent<Collider2D>() != null)
            {
                hurtBox.GetComponent<Collider2D>().enabled = true;
            }
        }
        
        public virtual void FinishedAttack()
        {
            // Control goes straight to ground movement, without LosingControl or GainingControl
            // calls.
            activeAttack = null;
            activeMovement = groundMovement;
        }
        
        public virtual void Heal(int amount)
        {
            
        }
        
        /// <summary>
        /// Makes you heroe move to an X and Y position on the world
        /// </summary>
        /// <param name="x">Destination X Position</param>
        /// <param name="y">Destination Y Position</param>
        /// <param name="applyYTransformsInWorldSpace">Determines if it should be done in world space</param>
        public virtual void Translate(float x, float y, bool applyYTransformsInWorldSpace)
        {
            // ScreenLimitation.x is the left bound and .y the right bound. For example, with
            // bounds (-5, 5), x 4.5 and a step of 1, the step is cut to 0.5 so the character lands
            // exactly on 5.
            Vector2 cameraLimitation = CameraMove.Instance.ScreenLimitation;
            if (myTransform.position.x + x <= cameraLimitation.x)
            {
                x = cameraLimitation.x - myTransform.position.x;
            }
            else if(myTransform.position.x+ x >= cameraLimitation.y)
            {
                x = cameraLimitation.y - myTransform.position.x;
            }

            // In world-space mode the vertical step ignores the transform's rotation while the
            // horizontal step stays local.
            if (applyYTransformsInWorldSpace)
            {
                myTransform.Translate(0f, y, 0f, Space.World);
                myTransform.Translate(x, 0f, 0f, Space.Self);
            }
            else
            {
                myTransform.Translate(x, y, 0f, Space.Self);
            }
        }

        public virtual void AddVelocity(float x, float y)
        {
            Velocity = new Vector2(Velocity.x + x, Velocity.y + y);

            // For example, with terminalVelocity -15, a y of -14 plus -3 gives -17, which is
            // clamped to -15.
            if (Velocity.y < terminalVelocity)
                Velocity = new Vector2(Velocity.x, terminalVelocity);
        }

        public virtual void SetVelocityX(float x)
        {
            Velocity = new Vector2(x, Velocity.y);
        }

        public virtual void SetVelocityY(float y)
        {
            Velocity = new Vector2(Velocity.x, y);

            if (Velocity.y < terminalVelocity)
                Velocity = new Vector2(Velocity.x, terminalVelocity);
        }

        /// <summary>
        /// Make you Heroe play an animation
        /// </summary>
        public virtual void AddAnimationState(AnimationState state)
        {
            AnimationState = state;
        }

        /// <summary>
        /// Applies gravity to the Heroe
        /// </summary>
        public virtual void ApplyGravity()
        {
            // For example, with FrameTime 0.02 and gravity -15, Velocity.y drops by 0.3 each
            // frame, and the character then moves by Velocity.y times FrameTime.
            AddVelocity(0f, TimeManager.FrameTime * customGravity);

            if (Velocity.y < terminalVelocity)
            {
                SetVelocityY(terminalVelocity);
            }

            Translate(0f, Velocity.y * TimeManager.FrameTime, false);
        }
    
        /// <summary>
        /// Apply the foot collisions of the heroe
        /// </summary>
        public virtual void ApplyFeetCollisions()
        {
            // The hit is treated as lying fraction of the way along Length + LookAhead, measured
            // past Length. For example, with Length 0.5 and LookAhead 0.1, fraction 0.5 gives -0.2
            // (sunk 0.2, pushed up 0.2). Fraction 0.9 gives 0.04, which is grounded if
            // groundedLookAhead is at least 0.04 and can be snapped down by 0.04.
            float _closestDistance = 0f;
            float _snapDistance = float.MaxValue;

            // GroundLayer stays -1 whenever no ground is found.
            GroundLayer = -1;
            grounded = false;

            RaycastHit2D _hit = footCollider.GetRaycastHit();

            if (_hit.collider != null)
            {
                float _currentDistance = _hit.fraction * (footCollider.Length + footCollider.LookAhead) -
                                         footCollider.Length;

                if (_currentDistance < _closestDistance)
                {
                    _closestDistance = _currentDistance;
                }

                if (_currentDistance <= groundedLookAhead)
                {
                    grounded = true;

                    if (_currentDistance < _snapDistance)
                        _snapDistance = _currentDistance;

                    GroundLayer = _hit.collider.gameObject.layer;
                }
            }

            if (grounded)
            {
                // Only falling or resting velocity is zeroed, so an upward jump continues off the
                // ground.
                if (Velocity.y <= 0f)
                {
                    SetVelocityY(0);
                }
            }

            // Correcting a sunk position takes precedence over snapping down. Snapping happens
            // only when the active movement asks for it.
            if (_closestDistance < 0)
            {
                Translate(0, -_closestDistance, false);
            }
            else if (grounded && activeMovement.ShouldSnapToGround)
            {
                Translate(0, -_snapDistance, true);
            }
        }

        public virtual void ApplySideCollisions()
        {
            float _closestDistance = 0f;
            int _directionIndex = 0;

            RaycastHit2D _hitLeft = leftSideCollider.GetRaycastHit();
            RaycastHit2D _hitRight = rightSideCollider.GetRaycastHit();

            // The left side is checked when facing left or moving left, and the right side when
            // facing right or moving right. A facing of 0 checks both.
            if (currentFacingDirection <= 0 || Velocity.x < 0f)
            {
                if (_hitLeft.collider != null)
                {
                    // Any hit on a checked side stops horizontal input and cancels knockback, even
                    // without overlap.
                    moveDirection.horizontalDirection = Direction.None;
                    pushDistance = 0f;
                    // A positive value is the overlap into the obstacle. For example, with Length
                    // 0.5, LookAhead 0.05 and fraction 0.8, it is 0.5 - 0.44 = 0.06.
                    float _currentDistance =
                        leftSideCollider.Length - _hitLeft.fraction *
                        (leftSideCollider.Length + leftSideCollider.LookAhead);

                    // When both sides hit, the larger overlap decides the push direction.
                    if (_currentDistance > _closestDistance)
                    {
                        _closestDistance = _currentDistance;
                        _directionIndex = -1;
                    }
                }
            }

            if (currentFacingDirection >= 0 || Velocity.x > 0f)
            {
                if (_hitRight.collider != null)
                {
                    moveDirection.horizontalDirection = Direction.None;
                    pushDistance = 0f;
                    float _currentDistance = rightSideCollider.Length -
                                             _hitRight.fraction *
                                             (rightSideCollider.Length + rightSideCollider.LookAhead);
                    
                    if (_currentDistance > _closestDistance)
                    {
                        _closestDistance = _currentDistance;
                        _directionIndex = 1;
                    }
                }
            }

            if (_closestDistance > 0f)
            {
                // The character is pushed away from the blocking side: a right hit moves it left,
                // and a left hit moves it right.
                Translate(-_directionIndex * _closestDistance, 0f, false);

                // Only velocity toward the blocking side is zeroed, so moving away still works.
                if (_directionIndex > 0)
                {
                    if (Velocity.x > 0f)
                    {
                        SetVelocityX(0f);
                    }
                }

                if (_directionIndex < 0)
                {
                    if (Velocity.x < 0f)
                    {
                        SetVelocityX(0f);
                    }
                }
            }
        }

        /// <summary>
        /// 攻击方的角色要击退被攻击的角色
        /// </summary>
        /// <param name="distance">击退距离</param>
        /// <param name="time">完成动作的时间</param>
        /// <param name="direction">击退的方向</param>
        public void PushCharacter(float distance,float time,int direction)
        {
            this.pushDistance = distance;
            // For example, a distance of 2 over 0.5 s with direction -1 gives -4 units per second.
            // A time of 0 makes the speed infinite under float division.
            this.pushSpeed = direction * distance / time;
        }

        private void DoPush()
        {
            // The last step is not trimmed to what remains, so total travel can go past the
            // distance by up to one frame's step.
            float dis = this.pushSpeed * TimeManager.FrameTime;
            Translate(dis, 0, false);
            pushDistance -= Mathf.Abs(dis);
        }

    }
}

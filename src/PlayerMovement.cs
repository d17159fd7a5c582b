/*
 * Moves the player as a 2D rigid body that runs, jumps and rotates against surfaces.
 * OnCollisionStay2D and OnTriggerStay2D fill m_Surfaces and set collidedThisFrame. FixedUpdate,
 * which Unity calls before the step's collision callbacks, therefore works from the previous
 * step's contacts. From them it derives grounded, standing and the average normal. It adds run or
 * air-control force, any jump force and gravity, applies the sum scaled by mass, and clears the
 * per-step flags. Jumps push the touched bodies back and can activate attached platforms. Rotation
 * comes from input torque or torque toward the surface normal, and PlayerEffects gets the jet
 * state every step.
 */
using System.Collections.Generic;
using GameEye2D.Focus;
using UnityEngine;

[RequireComponent(typeof(PlayerEffects))]
[RequireComponent(typeof(PlayerInput))]
public class PlayerMovement : F_RigidBody2D
{
    private PlayerInput m_Input;
    private PlayerEffects m_Effects;

    private const float RUN_ACCELERATION = 2750.0f;
    private const float RUN_ACCELERATION_WALL = 1700.0f;
    private const float AIR_CONTROL = 1400.0f;

    private const float FALL_LANDING = 15000.0f;
    private const float FALL_CONTROL = 2500.0f;
    private const float MIN_TO_FAST_FALL = -0.4f;
    private const float RUN_DRAG = 50.0f;
    private const float RUN_DRAG_WALL = 250.0f;

    private const float GROUND_PUSH_MIN = 2.0f;
    private const float GROUND_PUSH = 100.0f;

    private const float FORCE_SCALE = 0.6f;
    private const float TORQUE_SCALE = 0.35f;

    private const float JUMP_INFLUENCE = 2450.0f;
    private const float JUMP_CANNOT_TIME = 0.1f;
    private const float JUMP_TOWARDS_FACING = 1.25f;
    private const float JUMP_PUSH_MULTIPLIER = 1.45f;
    private const float JUMP_VELOCITY_REDUCTION = 50f;
    private Vector2 m_JumpDirection;

    private const float JUMP_SPEED = 950.0f;
    private const float JUMP_INFLUENCE_TIME = 0.35f;
    private const float JUMP_EASE_TIME_WALL = 0.5f;
    private const float JUMP_PRE_TIME = 0.25f;
    private const float JUMP_EASE_TIME = 0.2f;
    private const float LANDING_TIMER = 0.25f;
    private float m_LandingTimer;


    private const float ROTATION_RATE_AXIS = 2500.0f;
    private const float ROTATION_RATE_AXIS_GROUNDED = 10000.0f;
    private const float ROTATION_RATE_JUMP = -1400.0f;
    private const float FIRST_ROTATE_MULTIPLIER = 8.0f;
    private const float ROTATION_RATE_STAND = -22500.0f;
    private const float ANGLE_TO_STAND = 0.9f;
    private const float ANGLE_TO_BE_GROUND = 0.6f;
    private const float ANGLE_TO_CHANGE_DRAG = 0.2f;
    private const float ANGLE_TO_NOT_ROTATE = 0.98f;
    private const float ANGLE_TO_MANUAL_ROTATE_JUMP = -0.35f;

    /// <summary>
    /// One touched collider as collected by the callbacks. localPoint is the contact offset from
    /// the collider's transform; Vector2.zero marks a surface added from an attached trigger, which
    /// Jump and PushGround treat differently.
    /// </summary>
    public struct Surface
    {
        public Rigidbody2D body;
        public Vector2 point;
        public Vector2 normal;
        public Vector2 localPoint;
        public Transform trans;

        public Surface(Rigidbody2D aBody2D, Transform aTransform, Vector2 aPoint, Vector2 aNormal, Vector2 aLocalPoint)
        {
            body = aBody2D;
            trans = aTransform;
            point = aPoint;
            normal = aNormal;
            localPoint = aLocalPoint;
        }
    }

    /// <summary>
    /// Holds only one step's surfaces: the first callback of a new step clears it.
    /// </summary>
    private List<Surface> m_Surfaces;

    /// <summary>
    /// Normalized sum of surface normals; zero if they cancel, which makes Run's direction zero.
    /// </summary>
    Vector2 m_AverageNormal;

    public bool collidedThisFrame;
    public bool grounded;
    public bool standing;
    public bool attachedJump;
    private bool m_AttachedThisFrame;
    /// <summary>
    /// The jump timers hold absolute Time.fixedTime deadlines, and -1 marks them as expired. The
    /// influence timer lets a held jump keep pushing.
    /// </summary>
    private float m_JumpInfluenceTimer = -1.0f;
    /// <summary>
    /// Window after contact in which a jump is still allowed, so a jump just after leaving an edge
    /// or wall works.
    /// </summary>
    private float m_JumpEaseTimer = -1.0f;
    /// <summary>
    /// Buffers a jump pressed outside the ease window for JUMP_PRE_TIME.
    /// </summary>
    private float m_JumpPreTimer = -1.0f;
    /// <summary>
    /// Set briefly after a jump. It blocks re-arming the ease window, attaching to triggers and
    /// stand-up torque.
    /// </summary>
    private float m_JumpCannotTimer = -1.0f;

    [SerializeField]
	private LayerMask m_Mask;

    /// <summary>
    /// Acceleration per second, multiplied by Time.fixedDeltaTime each step.
    /// </summary>
    [System.NonSerialized]
    public float gravity = 1500.0f;
    /// <summary>
    /// True until rotate input starts, so the first rotating step gets FIRST_ROTATE_MULTIPLIER.
    /// </summary>
    private bool m_NotRotating = true;
    private Vector2 FOCUS_FALL_OFFSET = new Vector2(0.0f, -0.1f);

    private const int ATTACHED_LAYER = 10;

    public Vector2 Up { get { return new Vector2(transform.up.x, transform.up.y); } }

	public Vector2 Right { get { return new Vector2(transform.right.x, transform.right.y); } }

    /// <summary>
    /// Leads the camera focus along velocity plus one step of downward bias, scaled per axis by
    /// velocityToOffset. With velocity (10,0), gravity 1500 and fixedDeltaTime 0.02, the bias is
    /// (0,-3), giving (10,-3) before scaling. A raycast against m_Mask keeps the vertical lead from
    /// passing through ground.
    /// </summary>
    public override Vector2 GetFocusPoint()
    {
        Vector2 velocity = Vector2.Scale((body2D.velocity + (gravity * FOCUS_FALL_OFFSET * Time.fixedDeltaTime)), velocityToOffset);
        Vector2 current = position2D + offset;
        if (velocity == Vector2.zero)
        {
            return current;
        }
        RaycastHit2D hit = Physics2D.Raycast(current, velocity.normalized, velocity.magnitude, m_Mask);
        if (hit.collider != null)
        {
            // On a hit, y snaps to the hit point, plus the hit body's vertical motion scaled like
            // the lead, while x still leads fully.
            current.y = hit.point.y;
            if (hit.rigidbody != null)
            {
                Vector2 hitVelocity = hit.rigidbody.velocity;
                if (hitVelocity.y != 0)
                {
                    current.y += velocityToOffset.y * hitVelocity.y;
                }
            }
            current.x += velocity.x ;
            return current;
        }
        else
        {
            return current + velocity;
        }
    }

	void Start()
    {
        // m_Surfaces must exist before the first collision callback adds to it.
        m_Surfaces = new List<Surface>();
        m_Input = GetComponent<PlayerInput>();
        m_Effects = GetComponent<PlayerEffects>();
    }


    void FixedUpdate()
    {
        Vector2 force = Vector2.zero;

        if (collidedThisFrame) // reset movement for this frame
        {
            // Kept to detect the step where ground first appears.
            bool wasGrounded = grounded;
            grounded = false;
            standing = false;
            Vector2 avgNormal = Vector2.zero;
            Vector2 dir = Vector2.zero;
            float vel = 0.0f;
            foreach (Surface surface in m_Surfaces)
            {
                avgNormal += surface.normal;
                // Tangent to the surface: the normal rotated a quarter turn clockwise, so (0,1)
                // gives (1,0).
                dir = new Vector2(surface.normal.y, -surface.normal.x);
                // Velocity of the touched body along the surface tangent (none for a collider
                // without a body); moving platforms drag the player along once that speed exceeds
                // GROUND_PUSH_MIN.
                vel = surface.body != null ? surface.body.velocity.magnitude * Phys.Cos(surface.body.velocity, dir) : 0.0f;
                if (Mathf.Abs(vel) > GROUND_PUSH_MIN)
                {
                    force += vel * dir * GROUND_PUSH * Time.fixedDeltaTime;
                }
                // grounded compares against world up, while standing compares against the body's
                // own Up, so a tilted player can be grounded without standing.
                if (Phys.Cos(surface.normal, Vector2.up) > ANGLE_TO_BE_GROUND)
                {
                    grounded = true;
                }
                if (Phys.Cos(surface.normal, Up) > ANGLE_TO_STAND)
                {
                    standing = true;
                }
            }
            // Each contact step refreshes the jump window (0.2 s on ground, 0.5 s otherwise),
            // except during JUMP_CANNOT_TIME after a jump, so that jump's own contacts cannot
            // grant another.
            if (m_JumpCannotTimer < Time.fixedTime)
            {
                if (grounded)
                {
                    m_JumpEaseTimer = Time.fixedTime + JUMP_EASE_TIME;
                }
                else
                {
                    m_JumpEaseTimer = Time.fixedTime + JUMP_EASE_TIME_WALL;
                }
            }
            m_AverageNormal = avgNormal.normalized;
            // Ground found after a step without it is a landing.
            if (grounded && !wasGrounded)
            {
                m_LandingTimer = Time.fixedTime + LANDING_TIMER;
            }
        }
        else if (m_JumpEaseTimer < Time.fixedTime)
        {
            grounded = false;
            standing = false;
        }
        // Run needs real contact this step; the persisted flags alone fall through to air control.
        if (collidedThisFrame && (grounded || standing))
        {
            force += Run();
            // For a non-dynamic body, Jet gets no input, which stops the movement sound and
            // directional jets.
            if (body2D.bodyType == RigidbodyType2D.Dynamic)
            {
                m_Effects.Jet(m_Input.input.x, m_Input.rotate, true);
            }
            else
            {
                m_Effects.Jet(0.0f, 0.0f, true);
            }
        }
        else
        {
            force += AirControl();
            if (body2D.bodyType == RigidbodyType2D.Dynamic)
            {
                m_Effects.Jet(m_Input.input.x, m_Input.rotate, false);
            }
            else
            {
                m_Effects.Jet(0.0f, 0.0f, true);
            }
        }
        if (m_JumpEaseTimer > Time.fixedTime)
        {
            // Jump fires on a fresh press or on a buffered one; outside the window a press only
            // starts the 0.25 s buffer.
            if (m_Input.jump || m_JumpPreTimer > Time.fixedTime)
            {
                force += Jump(false);
            }
        }
        else if (m_Input.jump)
        {
            m_JumpPreTimer = JUMP_PRE_TIME + Time.fixedTime;
        }

        RotationControl();

        // For LANDING_TIMER after a landing, contact uses a stronger downward force (15000 instead
        // of gravity 1500) to hold the player onto the surface.
        if (m_LandingTimer > Time.fixedTime && collidedThisFrame)
        {
            force.y -= FALL_LANDING * Time.fixedDeltaTime;
        }
        else
        {
            force.y -= gravity * Time.fixedDeltaTime;
        }

        // force is built as acceleration, so mass makes the result independent of body mass.
        body2D.AddForce(force * body2D.mass * FORCE_SCALE);
        // Reset so the next step's callbacks start a fresh surface list.
        collidedThisFrame = false;
        m_AttachedThisFrame = false;
    }


    /// <summary>
    /// Returns force along the tangent of the average normal. With input, the force is acceleration
    /// minus drag on the velocity along the input. On flat ground it reaches zero at speed 2750/50
    /// = 55, and on steep surfaces (|Phys.Cos(normal, up)| ≤ 0.2) at 1700/50 = 34.
    /// </summary>
    private Vector2 Run()
    {
        Vector2 direction = new Vector2(m_AverageNormal.y, -m_AverageNormal.x);
        if (standing)
        {
            if (m_Input.input.x != 0.0f)
            {
                if (body2D.velocity != Vector2.zero)
                {
                    Vector2 speed = m_Input.input.x * direction;
                    if (Mathf.Abs(Phys.Cos(m_AverageNormal, Vector2.up)) > ANGLE_TO_CHANGE_DRAG)
                    {
                        return speed * (RUN_ACCELERATION - (body2D.velocity.magnitude * Phys.Cos(body2D.velocity, speed) * RUN_DRAG)) * Time.fixedDeltaTime;
                    }
                    else
                    {
                        return speed * (RUN_ACCELERATION_WALL - (body2D.velocity.magnitude * Phys.Cos(body2D.velocity, speed) * RUN_DRAG)) * Time.fixedDeltaTime;
                    }
                }
                else
                {
                    if (Mathf.Abs(Phys.Cos(m_AverageNormal, Vector2.up)) > ANGLE_TO_CHANGE_DRAG)
                    {
                        return m_Input.input.x * direction * RUN_ACCELERATION * Time.fixedDeltaTime;
                    }
                    else
                    {
                        return m_Input.input.x * direction * RUN_ACCELERATION_WALL * Time.fixedDeltaTime;
                    }
                }
            }
            else if (body2D.velocity != Vector2.zero)
            {
                if (grounded)
                {
                    return Phys.Cos(-body2D.velocity, direction) * GROUND_PUSH_MIN * direction * body2D.velocity.magnitude * RUN_DRAG * Time.fixedDeltaTime;
                }
                else
                {
                    return Phys.Cos(-body2D.velocity, direction) * GROUND_PUSH_MIN * direction * body2D.velocity.magnitude * RUN_DRAG_WALL * Time.fixedDeltaTime;
                }
            }
        }
        else if (body2D.velocity != Vector2.zero)
        {
            return Phys.Cos(-body2D.velocity, direction) * direction * body2D.velocity.magnitude * RUN_DRAG * Time.fixedDeltaTime;
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Builds the jump impulse, resets input and timers, and pushes the touched bodies back. Only
    /// FixedUpdate calls it, with manualRotate false.
    /// </summary>
    private Vector2 Jump(bool manualRotate)
    {
        if (attachedJump)
        {
            foreach (Surface surface in m_Surfaces)
            {
                // Zero localPoint marks an attached trigger surface; its PlatformBehavior, if any,
                // is activated at the player's position.
                if (surface.localPoint == Vector2.zero)
                {
                    PlatformBehavior script = surface.trans.GetComponentInParent<PlatformBehavior>();
                    if (script != null)
                    {
                        script.AttachedActivate(surface.point, surface.normal);
                    }
                }
            }
        }
        if (manualRotate)
        {
            if (Phys.Cos(m_AverageNormal, Up) > ANGLE_TO_MANUAL_ROTATE_JUMP || attachedJump)
            {
                m_JumpDirection = (Up * JUMP_TOWARDS_FACING + Vector2.up).normalized;
            }
            else
            {
                m_JumpDirection = -Up;
            }
        }
        else if (standing)
        {
            // Standing blends facing and world up. With Up = (1,0), (1.25,1) normalizes to about
            // (0.78,0.62).
            m_JumpDirection = (Up * JUMP_TOWARDS_FACING + Vector2.up).normalized;
        }
        else if (attachedJump)
        {
            m_JumpDirection = Vector2.up;
        }
        else if (grounded)
        {
            m_JumpDirection = m_AverageNormal;
        }
        else
        {
            // Off a wall, Up leans toward the normal more the further Up is from it: weight 0.9
            // minus their Phys.Cos.
            m_JumpDirection = (Up + m_AverageNormal * (ANGLE_TO_STAND - Phys.Cos(m_AverageNormal, Up))).normalized;
        }

        if (!manualRotate)
        {
            if (grounded)
            {
                TorqueTowards(m_JumpDirection, ROTATION_RATE_JUMP);
            }
            else
            {
                TorqueTowards(Vector2.up, ROTATION_RATE_JUMP);
            }
        }

        m_JumpInfluenceTimer = Time.fixedTime + JUMP_INFLUENCE_TIME;

        m_Effects.Jump();

        // Input and timers are consumed here. JUMP_CANNOT_TIME then blocks the ease window from
        // re-arming while still touching the launch surface.
        m_Input.jump = false;
        m_JumpPreTimer = -1.0f;
        m_JumpEaseTimer = -1.0f;
        m_LandingTimer = -1.0f;
        m_JumpCannotTimer = Time.fixedTime + JUMP_CANNOT_TIME;

        Vector2 jump = m_JumpDirection;
        // When moving with the jump, it is reduced by cos·min(1, speed·50/950). At speed 9.5
        // straight along it, the jump is halved to 475. When moving against it, the opposing
        // velocity times 50 is added back.
        if (!standing && body2D.velocity != Vector2.zero)
        {
            float cos = Phys.Cos(m_JumpDirection, body2D.velocity);
            if (cos > 0.0f)
            {
                jump -= m_JumpDirection* cos* Mathf.Min(1.0f,(body2D.velocity.magnitude* JUMP_VELOCITY_REDUCTION / JUMP_SPEED));
                jump *= JUMP_SPEED;
            }
            else if (cos < 0.0f)
            {
                jump *= JUMP_SPEED;
                jump -= body2D.velocity * JUMP_VELOCITY_REDUCTION;
            }
            else
            {
                jump *= JUMP_SPEED;
            }
        }
        else
        {
            jump *= JUMP_SPEED;
        }
        // The touched bodies get the opposite push, 1.45 times as strong.
        PushGround(-jump * JUMP_PUSH_MULTIPLIER);
        return jump;
    }

    private Vector2 AirControl()
    {
        Vector2 force = Vector2.zero;

        // Air steering is horizontal only, 1400 per second.
        force.x += m_Input.input.x * AIR_CONTROL * Time.fixedDeltaTime;
        if (m_JumpInfluenceTimer > Time.fixedTime)
        {
            // Holding jump within JUMP_INFLUENCE_TIME keeps pushing along m_JumpDirection. Release
            // or expiry calls EndJump, which arms the jet stop only once.
            if (m_Input.jumpHeld)
            {
                force += JUMP_INFLUENCE * m_JumpDirection * Time.fixedDeltaTime;
            }
            else
            {
                m_Effects.EndJump();
            }
        }
        else
        {
            m_Effects.EndJump();
        }

        // If the player is in the air, but moving against a surface, not enough to touch it, add drag
        if (collidedThisFrame && body2D.velocity != Vector2.zero)
        {
            Vector2 dir = new Vector2(m_AverageNormal.y, -m_AverageNormal.x);
            // Normal drag applies when rising, under a ceiling (normal pointing down), or when
            // input points away from the surface. Otherwise the stronger wall drag slows sliding.
            if (body2D.velocity.y > 0.0f || Phys.Cos(Vector2.up, m_AverageNormal) < -ANGLE_TO_BE_GROUND || Phys.Cos(m_Input.input, m_AverageNormal) > ANGLE_TO_CHANGE_DRAG)
            {
                force += Phys.Cos(-body2D.velocity, dir) * dir * body2D.velocity.magnitude * RUN_DRAG * Time.fixedDeltaTime;
            }
            else
            {
                force += Phys.Cos(-body2D.velocity, dir) * GROUND_PUSH_MIN * dir * body2D.velocity.magnitude * RUN_DRAG_WALL * Time.fixedDeltaTime;
            }
        }

        return force;
    }

    private void RotationControl()
    {
        // The first step of a rotate press gets eight times the torque. Contact uses 10000 instead
        // of 2500, so rotating against a surface can lever the body.
        if (m_Input.rotate != 0.0f)
        {
            if (m_NotRotating)
            {
                m_NotRotating = false;
                if (collidedThisFrame)
                {
                    body2D.AddTorque(m_Input.rotate* ROTATION_RATE_AXIS_GROUNDED * FIRST_ROTATE_MULTIPLIER * Time.fixedDeltaTime * TORQUE_SCALE);
                }
                else
                {
                    body2D.AddTorque(m_Input.rotate * ROTATION_RATE_AXIS * FIRST_ROTATE_MULTIPLIER * Time.fixedDeltaTime * TORQUE_SCALE);
                }
            }
            else if (collidedThisFrame)
            {
                body2D.AddTorque(m_Input.rotate * ROTATION_RATE_AXIS_GROUNDED * Time.fixedDeltaTime * TORQUE_SCALE);
            }
            else
            {
                body2D.AddTorque(m_Input.rotate * ROTATION_RATE_AXIS * Time.fixedDeltaTime * TORQUE_SCALE);
            }
        }
        else
        {
            // Releasing rotation re-arms the first-step boost and lets StandUp right the body.
            m_NotRotating = true;
            StandUp();
        }
    }

    private void StandUp()
    {
        // Righting is only done while touching ground but not standing, outside the post-jump
        // window, and with jump not held.
        if (collidedThisFrame && m_JumpCannotTimer < Time.fixedTime && !m_Input.jumpHeld && grounded && !standing)
        {
            TorqueTowards(m_AverageNormal, ROTATION_RATE_STAND * Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// The scale comes from Phys.Cos of Right with the direction. When Up points away (negative
    /// Phys.Cos with Up), the scale is sign·2 minus it: r = 0.5 gives 1.5, and r = 0 gives 2 since
    /// Mathf.Sign(0) is 1. When nearly aligned (≥ 0.98), the torque is replaced by damping. Every
    /// case also subtracts angularVelocity·fixedDeltaTime as damping.
    /// </summary>
    private void TorqueTowards(Vector2 direction, float torque)
    {
        if (direction != Vector2.zero)
        {
            float up = Phys.Cos(Up, direction);
            if (up < 0.0f)
            {
                up = Phys.Cos(Right, direction);
                torque *= Mathf.Sign(up) * GROUND_PUSH_MIN - up;
            }
            else if (up < ANGLE_TO_NOT_ROTATE)
            {
                torque *= Phys.Cos(Right, direction);
            }
            else
            {
                torque = -body2D.angularVelocity * Time.fixedDeltaTime;
            }
            body2D.AddTorque(torque * TORQUE_SCALE - (body2D.angularVelocity  * Time.fixedDeltaTime));
        }
    }

    private void PushGround(Vector2 force)
    {
        if (force != Vector2.zero)
        {
            // The push is split evenly over the touched surfaces and scaled by the player's mass.
            force /= m_Surfaces.Count;
            if (collidedThisFrame)
            {
                foreach (Surface surface in m_Surfaces)
                {
                    if (surface.body != null)
                    {
                        // On contact, each body is pushed at its contact point.
                        surface.body.AddForceAtPosition(force * body2D.mass, surface.point);
                    }
                }
            }
            else
            {
                // Without contact, the push is applied at each collider's transform plus the
                // stored offset. Attached surfaces (zero offset) also receive the player's
                // velocity.
                foreach (Surface surface in m_Surfaces)
                {
                    if (surface.body != null)
                    {
                        Vector3 position = surface.trans.position;
                        if (surface.localPoint == Vector2.zero)
                        {
                            surface.body.AddForceAtPosition((force + body2D.velocity) * body2D.mass, new Vector2(position.x, position.y) + surface.localPoint);
                        }
                        else
                        {
                            surface.body.AddForceAtPosition(force * body2D.mass, new Vector2(position.x, position.y) + surface.localPoint);
                        }
                    }
                }
            }
        }
    }

    void OnCollisionStay2D(Collision2D hit)
    {
        ContactPoint2D[] contacts = hit.contacts;
        if (contacts.Length > 0)
        {
            Vector2 normal = Vector2.zero;
            Vector2 origin = Vector2.zero;

            // Contacts of one collider are averaged into one point and normal; the normal is not
            // renormalized.
            for (int i = 0; i < contacts.Length; i++)
            {
                origin += contacts[i].point;
                normal += contacts[i].normal;
            }
            origin /= contacts.Length;
            normal /= contacts.Length;

            // The first collision callback of a step clears the surfaces and the attached state
            // from earlier steps.
            if (!collidedThisFrame)
            {
                collidedThisFrame = true;
                attachedJump = false;
                m_AttachedThisFrame = false;
                m_Surfaces.Clear();
            }
            Vector3 position = hit.transform.position;
            // localPoint stores the contact relative to the collider's transform for PushGround's
            // no-contact case.
            m_Surfaces.Add(new Surface(hit.rigidbody, hit.transform, origin, normal, origin - new Vector2(position.x, position.y)));
        }
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        // Triggers on ATTACHED_LAYER count as a surface only without real collisions this step and
        // outside the post-jump window.
        if (collision.gameObject.layer == ATTACHED_LAYER && m_JumpCannotTimer < Time.fixedTime)
        {
            if (!collidedThisFrame)
            {
                if (!m_AttachedThisFrame)
                {
                    attachedJump = true;
                    m_AttachedThisFrame = true;
                    m_Surfaces.Clear();
                }
                // An attached trigger also opens the normal jump window.
                m_JumpEaseTimer = Time.fixedTime + JUMP_EASE_TIME;
                // Surface at the player's own position with world-up normal and zero offset, the
                // marker Jump and PushGround check.
                m_Surfaces.Add(new Surface(collision.attachedRigidbody, collision.transform, position2D, Vector2.up, Vector2.zero));
            }
        }
    }
}

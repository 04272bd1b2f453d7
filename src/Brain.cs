/*
 * Steers one AI-controlled Ninja on the same GameObject. Each frame Update turns the body to face
 * the current heading, writes the stored velocity to the Rigidbody2D, checks the arena edges, and
 * at most every 0.2 s dispatches on state to MovementAI, HitTree, TargetAI or DefendAI. Those
 * methods only set newDirection and may start a turner coroutine. A turner raises isRotating for
 * an aim delay, which pauses the dispatch, and may then call swingSword. Update finally eases
 * direction toward newDirection and rebuilds velocity from it, so decisions take effect gradually
 * over the following frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class Brain : MonoBehaviour
{
    /// <summary>
    /// Unit axis vectors: right is the reference axis for the facing angle, and all four are the
    /// headings checkBoundries forces at an arena edge.
    /// </summary>
    private Vector2 right = new Vector2(1, 0);
    private Vector2 left = new Vector2(-1, 0);
    private Vector2 up = new Vector2(0, 1);
    private Vector2 down = new Vector2(0, -1);
	/// <summary>
	/// Body rotation in degrees, recomputed every living frame from direction.
	/// </summary>
	public float angle;
	/// <summary>
	/// Seconds of accumulated movementDecisionTimer needed before MovementAI picks a new random
	/// wander heading.
	/// </summary>
	public float movementDecisionRate;
    float movementDecisionTimer;
    /// <summary>
    /// Always holds a whole number 0..9 from the int overload Random.Range(0, 10), so a test
    /// "randomRun &lt;= k" passes k+1 times in 10; for example, &lt;= 2 is a 3-in-10 chance.
    /// </summary>
    float randomRun;
    /// <summary>
    /// Frame time accumulated toward the 0.2 s gate on state decisions in Update.
    /// </summary>
    float stateTimer;

    float horizontalMovement, verticalMovement;
    /// <summary>
    /// While isOnEdge, turningBack or isRotating is true, Update skips the state dispatch but still
    /// moves and turns.
    /// </summary>
    public bool turningBack;
    public bool isOnEdge;
    public bool isRotating;

    /// <summary>
    /// direction is the smoothed heading used for velocity and facing, newDirection is the target
    /// heading that decisions write, and lastDirection keeps the last non-zero direction.
    /// </summary>
    public Vector2 direction, newDirection, lastDirection;
    private Vector2 lineDirection;
    public Vector2 velocity;
    Rigidbody2D rb2D;
    Vector3 cross;
    Vector3 targetPositionHoldTheFlag;
    Ninja ownerNinja;

    /// <summary>
    /// Selects which decision method Update calls; this class itself only ever assigns Idle.
    /// </summary>
    public enum AIState
    {
        Idle,
        Farming,
        Targetting,
        Defending
    }

    /// <summary>
    /// Only read by TargetAI in HOLD_THE_FLAG mode, where Dumb and Easy both fall through to the
    /// nearest-ninja duel branch.
    /// </summary>
    public enum AIDifficulty
    {
        Dumb,
        Easy,
        Normal,
        Hard,
        Hunter
    }

    public AIDifficulty difficulty;

    public AIState state;

    int randomNumber;
    void Awake()
    {
        // Both components are read every frame, so this object needs a Ninja and a Rigidbody2D.
        ownerNinja = GetComponent<Ninja>();
        rb2D = GetComponent<Rigidbody2D>();
        velocity = Vector2.zero;
        direction = Vector2.zero;
        // Starts facing up, so lastDirection is never zero.
        lastDirection = Vector2.up;
	}
    // Start is called before the first frame update

    private void Start() {
        // Makes one wander decision right away. In HOLD_THE_FLAG mode it also replaces the
        // Inspector difficulty with a random roll.
        MovementAI();
        if(GameManager.Instance.gameMode == GameManager.GameMode.HOLD_THE_FLAG){
            // The int Random.Range excludes its maximum, so this yields 0..18 (19 values): Hunter
            // on 16–18 (3 in 19), Hard on 11–15 (5), Normal on 7–10 (4) and Easy on 0–6 (7). Dumb
            // is never rolled here.
            randomNumber = Random.Range(0,19);
            if(randomNumber > 15){
                difficulty = AIDifficulty.Hunter;
            }
            else if(randomNumber > 10){
                difficulty = AIDifficulty.Hard;
            }
            else if(randomNumber > 6){
                difficulty = AIDifficulty.Normal;
            }
            else {
                difficulty = AIDifficulty.Easy;
            }
        }
    }

    /// <summary>
    /// Resets per-life steering state whenever the object is re-enabled, so a reused ninja starts
    /// idle with no stale turn or edge flags.
    /// </summary>
    private void OnEnable()
    {
        isOnEdge = false;
        turningBack = false;
        isRotating = false;
        state = AIState.Idle;
        turningBack = false;
        lastDirection = Vector2.up;
        cross = Vector3.zero;
        velocity = Vector2.zero;
		angle = 0;
        // Presetting the timer to the full rate means the MovementAI call just below adds this
        // frame's deltaTime, crosses the threshold and picks a fresh random heading at once.
        movementDecisionTimer = movementDecisionRate;
        MovementAI();
    }

    // Update is called once per frame
    void Update()
    {
        // A dead ninja gets no steering; its rigidbody velocity is left as it was last set.
        if (!ownerNinja.isDead)
        {
			// Since right is (1,0,0), cross.z equals direction.y, so a negative y marks headings
			// below the x axis. Vector2.Angle is unsigned (0–180), and mirroring gives a full
			// 0–360 counter-clockwise angle. For example, direction (0,-1) gives 90, then 270,
			// then +90 = 360.
			cross = Vector3.Cross(right, direction);
			angle = Vector2.Angle(right, direction);
			if (cross.z < 0) { angle = 360 - angle; }
			// The 90-degree offset lines the body's facing up with the heading, and any sum above
			// 360 is wrapped back.
			angle += 90;
			if (angle > 360) { angle -= 360; }
            // Rotation is not changed during a swing or a blink, so those actions keep the facing
            // they started with.
            if (ownerNinja.body.rotation.z != angle && !ownerNinja.isSwingingSword && !ownerNinja.isBlinking)
            {
                ownerNinja.body.rotation = Quaternion.Euler(0, 0, angle);
            }
            
            if (!ownerNinja.isSwingingSword && !ownerNinja.isBlinking)
            {
				// Applies the velocity computed at the end of the previous frame, so movement
				// trails the heading by one frame.
				rb2D.velocity = velocity;
            }

            // Runs before the gate, so an edge hit this frame blocks decisions in the same frame.
            checkBoundries();
            if (!isOnEdge && !turningBack && !isRotating)
            {
                stateTimer += Time.deltaTime;
                // checkBoundries sets stateTimer to 1 while on an edge, so the first frame after
                // leaving the edge dispatches at once instead of waiting 0.2 s.
                if (stateTimer > 0.2f)
                {
                    stateTimer = 0;
                    switch (state)
                    {
                        case AIState.Idle:
                            MovementAI();
                            break;
                        case AIState.Farming:
                            // Each case passes the raw offset from this ninja to its target. The
                            // called method normalizes it when it uses it.
                            HitTree(ownerNinja.nearestTree.transform.position - ownerNinja.transform.position);
                            break;
                        case AIState.Targetting:
                            TargetAI(ownerNinja.nearestNinja.transform.position - ownerNinja.transform.position);
                            break;
                        case AIState.Defending:
                            DefendAI(ownerNinja.nearestGreenPiece.position - ownerNinja.transform.position);
                            break;
                    }
                    // If wandering left the smoothed heading at zero, the timer is cleared and
                    // MovementAI is asked again.
                    if (state == AIState.Idle && direction == Vector2.zero)
                    {
                        movementDecisionTimer = 0;
                        MovementAI();
                    }
                }
            }

            // Exponential easing: each frame closes 5×deltaTime of the gap, which is about 8
            // percent per frame at 60 fps (5/60).
            direction = Vector2.Lerp(direction, newDirection, Time.deltaTime * 5.0f);
            if(direction != Vector2.zero)
            {
                // Captured before normalization. It only updates for a non-zero heading, so it
                // keeps the last real facing.
                lastDirection = direction;
            }
            // Normalizing makes speed equal movementSpeed even though Lerp shortens the vector
            // while turning; a zero vector stays zero.
            direction.Normalize();
            if (!ownerNinja.isSwingingSword && !ownerNinja.isBlinking)
            {
				velocity = direction * ownerNinja.movementSpeed;
            }
            else
            {
                // Zero velocity is stored during a swing or blink. Update skips writing velocity
                // to the rigidbody in those states, so it is applied on the first frame after they
                // end.
                velocity = Vector2.zero;
            }
        }
    }

    /// <summary>
    /// Picks approach or retreat, sets newDirection and starts attackTurner, which aims for a
    /// random time and then swings if still close. In HOLD_THE_FLAG mode the flag carrier and the
    /// difficulty decide the move; otherwise the move depends on sword sizes against the nearest
    /// ninja within 12 units.
    /// </summary>
    public void TargetAI(Vector2 targetdirection)
    {
        if (GameManager.Instance.gameMode == GameManager.GameMode.HOLD_THE_FLAG) {
            if (GameManager.Instance.ninjaWithFlag != null) {
                // While someone carries the flag, the offset to the carrier replaces the passed
                // target.
                targetPositionHoldTheFlag = GameManager.Instance.ninjaWithFlag.transform.position - ownerNinja.transform.position;
            }
            else {
                targetPositionHoldTheFlag = targetdirection;
            }

            // In this mode, a move is chosen only while a carrier exists and a swing is available;
            // otherwise newDirection is left unchanged.
            if (GameManager.Instance.ninjaWithFlag != null && ownerNinja.canSwingSword) {
                // Hunter chases a living carrier on every call, with the shortest aim window
                // (0.4–0.9 s).
                if(difficulty == AIDifficulty.Hunter) { 
                    if (!GameManager.Instance.ninjaWithFlag.isDead) {
                        newDirection = targetPositionHoldTheFlag;
                        newDirection.Normalize();
                        StartCoroutine(attackTurner(Random.Range(0.4f, 0.9f), true));
                    }
                    else {
                        // Carrier dead: 3 in 10 calls retreat from the passed target and blink if
                        // possible; the rest charge it.
                        randomRun = Random.Range(0, 10);
                        if (randomRun <= 2) {
                            newDirection = -targetdirection;
                            newDirection.Normalize();
                            StartCoroutine(attackTurner(Random.Range(0.4f, 1.1f), false));
                            if(ownerNinja.canBlink) {
                                ownerNinja.blink();
                            } 
                        }
                        else {
                            newDirection = targetdirection;
                            newDirection.Normalize();
                            StartCoroutine(attackTurner(Random.Range(0.4f, 0.9f), true));
                        }
                    }
                } else if(difficulty == AIDifficulty.Hard) {
                    // Hard follows the Hunter logic on 8 in 10 calls (0..7) with aim times of
                    // 0.5–1.0 s. The other 2 in 10 skip the carrier and do the retreat-or-charge
                    // roll against the passed target.
                    randomRun = Random.Range(0, 10);
                    if (randomRun <= 7) { 
                        if (!GameManager.Instance.ninjaWithFlag.isDead) {
                            newDirection = targetPositionHoldTheFlag;
                            newDirection.Normalize();
                            StartCoroutine(attackTurner(Random.Range(0.5f, 1.0f), true));
                        }
                        else {
                            randomRun = Random.Range(0, 10);
                            if (randomRun <= 2) {
                                newDirection = -targetdirection;
                                newDirection.Normalize();
                                StartCoroutine(attackTurner(Random.Range(0.5f, 1.2f), false));
                                if(ownerNinja.canBlink) {
                                    ownerNinja.blink();
                                } 
                            }
                            else {
                                newDirection = targetdirection;
                                newDirection.Normalize();
                                StartCoroutine(attackTurner(Random.Range(0.5f, 1.0f), true));
                            }
                        }
                    }
                    else {
                        randomRun = Random.Range(0, 10);
                        if (randomRun <= 2) {
                            newDirection = -targetdirection;
                            newDirection.Normalize();
                            StartCoroutine(attackTurner(Random.Range(0.5f, 1.2f), false));
                            if(ownerNinja.canBlink) {
                                ownerNinja.blink();
                            } 
                        }
                        else {
                            newDirection = targetdirection;
                            newDirection.Normalize();
                            StartCoroutine(attackTurner(Random.Range(0.5f, 1.0f), true));
                        }
                    }
                }
                else if(difficulty == AIDifficulty.Normal) {
                    // Normal follows the carrier logic on 6 in 10 calls (0..5), with aim times of
                    // 0.6–1.3 s throughout.
                    randomRun = Random.Range(0, 10);
                    if(randomRun <= 5) { 
                        if (!GameManager.Instance.ninjaWithFlag.isDead) {
                            newDirection = targetPositionHoldTheFlag;
                            newDirection.Normalize();
                            StartCoroutine(attackTurner(Random.Range(0.6f, 1.3f), true));
                        }
                        else {
                            randomRun = Random.Range(0, 10);
                            if (randomRun <= 2) {
                                newDirection = -targetdirection;
                                newDirection.Normalize();
                                StartCoroutine(attackTurner(Random.Range(0.6f, 1.3f), false));
                                if(ownerNinja.canBlink) {
                                    ownerNinja.blink();
                                } 
                            }
                            else {
                                newDirection = targetdirection;
                                newDirection.Normalize();
                                StartCoroutine(attackTurner(Random.Range(0.6f, 1.3f), true));
                            }
                        }
                    } 
                    else {
                        randomRun = Random.Range(0, 10);
                        if (randomRun <= 2) {
                            newDirection = -targetdirection;
                            newDirection.Normalize();
                            StartCoroutine(attackTurner(Random.Range(0.6f, 1.3f), false));
                            if(ownerNinja.canBlink) {
                                ownerNinja.blink();
                            } 
                        }
                        else {
                            newDirection = targetdirection;
                            newDirection.Normalize();
                            StartCoroutine(attackTurner(Random.Range(0.6f, 1.3f), true));
                        }
                    }
                } else {
                    // Easy and Dumb use the same nearest-ninja duel as the other game modes, with
                    // aim windows up to 1.4 s.
                    if (ownerNinja.nearestNinja != null && Vector2.Distance(ownerNinja.nearestNinja.transform.position, transform.position) < 12f && ownerNinja.canSwingSword)
            		{
                        // With an equal or smaller sword, the ninja attacks on 5 in 10 calls
                        // (0..4) and only while the opponent is not mid-swing; otherwise it
                        // retreats and blinks if possible.
                        if (ownerNinja.swordSize <= ownerNinja.nearestNinja.swordSize)
                        {
                            randomRun = Random.Range(0, 10);
                            if (randomRun <= 4 && !ownerNinja.nearestNinja.isSwingingSword)
                            {
                                if (!ownerNinja.nearestNinja.isDead)
                                {
                                    newDirection = targetdirection;
                                    newDirection.Normalize();
                                    StartCoroutine(attackTurner(Random.Range(0.6f, 1.4f), true));
                                }
                                else
                                {
                                    randomRun = Random.Range(0, 10);
                                    if (randomRun <= 2)
                                    {
                                        newDirection = -targetdirection;
                                        newDirection.Normalize();
                                        StartCoroutine(attackTurner(Random.Range(0.6f, 1.4f), false));
                                        if(ownerNinja.canBlink) {
                                            ownerNinja.blink();
                                        } 
                                    }
                                    else
                                    {
                                        newDirection = targetdirection;
                                        newDirection.Normalize();
                                        StartCoroutine(attackTurner(Random.Range(0.6f, 1.4f), true));
                                    }
                                }
                            }
                            else
                            {
                                newDirection = -targetdirection;
                                newDirection.Normalize();
                                StartCoroutine(attackTurner(Random.Range(0.5f, 0.9f), false));
                                if(ownerNinja.canBlink) {
                                    ownerNinja.blink();
                                } 
                            }
                        } 
                        else if(ownerNinja.swordSize > ownerNinja.nearestNinja.swordSize)
                        {
                            if (!ownerNinja.nearestNinja.isDead)
                            {
                                newDirection = targetdirection;
                                newDirection.Normalize();
                                StartCoroutine(attackTurner(Random.Range(0.6f, 1.2f), true));
                            }
                            else
                            {
                                randomRun = Random.Range(0, 10);
                                if (randomRun <= 2)
                                {
                                    newDirection = -targetdirection;
                                    newDirection.Normalize();
                                    StartCoroutine(attackTurner(Random.Range(0.3f, 0.9f), false));
                                    if(ownerNinja.canBlink) {
                                        ownerNinja.blink();
                                    } 
                                }
                                else
                                {
                                    newDirection = targetdirection;
                                    newDirection.Normalize();
                                    StartCoroutine(attackTurner(Random.Range(0.6f, 1.2f), true));
                                }
                            }
                        }
                    }
                }
            } 
        }
        else if (ownerNinja.nearestNinja != null && Vector2.Distance(ownerNinja.nearestNinja.transform.position, transform.position) < 12f && ownerNinja.canSwingSword)
        {
            // Outside hold-the-flag, the ninja acts only when the nearest ninja is within 12 units
            // and a swing is available.
            if (ownerNinja.swordSize <= ownerNinja.nearestNinja.swordSize)
            {
                randomRun = Random.Range(0, 10);
                // Example: a roll of 3 against an opponent who is not swinging means approach; a
                // roll of 6, or any roll while the opponent swings, means retreat with a 0.3–0.9 s
                // pause.
                if (randomRun <= 4 && !ownerNinja.nearestNinja.isSwingingSword)
                {
                    if (!ownerNinja.nearestNinja.isDead)
                    {
                        newDirection = targetdirection;
                        newDirection.Normalize();
                        StartCoroutine(attackTurner(Random.Range(0.3f, 0.8f), true));
                    }
                    else
                    {
                        randomRun = Random.Range(0, 10);
                        if (randomRun <= 2)
                        {
                            newDirection = -targetdirection;
                            newDirection.Normalize();
                            StartCoroutine(attackTurner(Random.Range(0.3f, 1f), false));
                            if(ownerNinja.canBlink) {
                                ownerNinja.blink();
                            } 
                        }
                        else
                        {
                            newDirection = targetdirection;
                            newDirection.Normalize();
                            StartCoroutine(attackTurner(Random.Range(0.3f, 0.8f), true));
                        }
                    }
                }
                else
                {
                    newDirection = -targetdirection;
                    newDirection.Normalize();
                    StartCoroutine(attackTurner(Random.Range(0.3f, 0.9f), false));
                    if(ownerNinja.canBlink) {
                        ownerNinja.blink();
                    } 
                }
            }
            else if(ownerNinja.swordSize > ownerNinja.nearestNinja.swordSize)
            {
                // With a bigger sword, the ninja always advances on a living opponent.
                if (!ownerNinja.nearestNinja.isDead)
                {
                    newDirection = targetdirection;
                    newDirection.Normalize();
                    StartCoroutine(attackTurner(Random.Range(0.6f, 1.2f), true));
                }
                else
                {
                    randomRun = Random.Range(0, 10);
                    if (randomRun <= 2)
                    {
                        newDirection = -targetdirection;
                        newDirection.Normalize();
                        StartCoroutine(attackTurner(Random.Range(0.3f, 0.9f), false));
                        if(ownerNinja.canBlink) {
                            ownerNinja.blink();
                        } 
                    }
                    else
                    {
                        newDirection = targetdirection;
                        newDirection.Normalize();
                        StartCoroutine(attackTurner(Random.Range(0.6f, 1.2f), true));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Acts only within 10 units of nearestGreenPiece with a swing ready. Within 3 units it always
    /// closes in; between 3 and 10, 8 in 10 calls (0..7) close in and the rest retreat with a
    /// blink. Aim times are short (0.1–0.2 s).
    /// </summary>
    public void DefendAI(Vector2 targetdirection)
    {
        if (ownerNinja.nearestGreenPiece != null && Vector2.Distance(ownerNinja.nearestGreenPiece.transform.position, transform.position) < 10f && ownerNinja.canSwingSword)
        {
            if (Vector2.Distance(ownerNinja.nearestGreenPiece.transform.position, transform.position) < 3f)
            {
                newDirection = targetdirection;
                newDirection.Normalize();
                StartCoroutine(defendTurner(Random.Range(0.1f, 0.15f), true));
            }
            else
            {
                randomRun = Random.Range(0, 10);
                if (randomRun <= 7)
                {
                    newDirection = targetdirection;
                    newDirection.Normalize();
                    StartCoroutine(defendTurner(Random.Range(0.1f, 0.15f), true));
                }
                else
                {
                    newDirection = -targetdirection;
                    newDirection.Normalize();
                    StartCoroutine(defendTurner(Random.Range(0.1f, 0.2f), false));
                    if(ownerNinja.canBlink) {
                        ownerNinja.blink();
                    } 
                }
            }
        }
    }

    /// <summary>
    /// Holds isRotating for the aim time, then swings only if attacking, alive, within 5.5 units of
    /// the green piece and able to swing, since these may have changed during the wait.
    /// </summary>
    IEnumerator defendTurner(float aimTime, bool isAttacking)
    {
        isRotating = true;
        yield return new WaitForSeconds(aimTime);
        isRotating = false;
        if (isAttacking && !ownerNinja.isDead && Vector2.Distance(ownerNinja.nearestGreenPiece.transform.position, transform.position) < 5.5f && ownerNinja.canSwingSword)
        {
            ownerNinja.swingSword();
        }
    }

    /// <summary>
    /// The outer 10-unit test includes the inner one, so a heading is only set when the tree is
    /// within 4 units.
    /// </summary>
    public void HitTree(Vector2 targetdirection)
    {
        if (ownerNinja.nearestTree != null && Vector2.Distance(ownerNinja.nearestTree.transform.position, transform.position) < 10f && ownerNinja.canSwingSword)
        {
            if (Vector2.Distance(ownerNinja.nearestTree.transform.position, transform.position) < 4f)
            {
                newDirection = targetdirection;
                newDirection.Normalize();
                StartCoroutine(hitTreeTurner(Random.Range(0.1f, 0.15f)));
            }
        }
    }

    /// <summary>
    /// Same pause-then-swing pattern as defendTurner, rechecking the 4-unit tree distance after the
    /// wait.
    /// </summary>
    IEnumerator hitTreeTurner(float aimTime)
    {
        isRotating = true;
        yield return new WaitForSeconds(aimTime);
        isRotating = false;
        if (!ownerNinja.isDead && Vector2.Distance(ownerNinja.nearestTree.transform.position, transform.position) < 4f && ownerNinja.canSwingSword)
        {
            ownerNinja.swingSword();
        }
    }

    public void MovementAI()
	{
		// Each call adds only the current frame's deltaTime, not the time since the previous call.
		movementDecisionTimer += Time.deltaTime;
		if (movementDecisionTimer > movementDecisionRate)
		{
			getNewPosition(false);
		}
        // A ninja within 10 units overrides the wander heading with one pointing directly away
        // from it. On 3 in 10 calls a 1–1.5 s non-attacking turner holds isRotating, which stops
        // Update from replacing that escape heading meanwhile.
        if (ownerNinja.nearestNinja != null && Vector2.Distance(ownerNinja.nearestNinja.transform.position, transform.position) < 10f)
        {
            newDirection = -(ownerNinja.nearestNinja.transform.position - ownerNinja.transform.position);
            newDirection.Normalize();
            randomRun = Random.Range(0, 10);
            if (randomRun <= 2)
            {
                StartCoroutine(attackTurner(Random.Range(1f, 1.5f), false));
            }
        }
	}

    /// <summary>
    /// With turnBack false, picks a random point in the square [-1,1]² and normalizes it. With
    /// turnBack true, it reverses the current smoothed direction. Either way, it restarts the
    /// wander timer.
    /// </summary>
    public void getNewPosition(bool turnBack)
    {
        if (!turnBack)
        {
            horizontalMovement = Random.Range(-1f, 1f);
            verticalMovement = Random.Range(-1f, 1f);
            newDirection = new Vector2(horizontalMovement, verticalMovement);
        }
        else
        {
            newDirection = -direction;
        }
        newDirection.Normalize();

        // Restarting the timer makes the next random pick wait movementDecisionRate again.
        movementDecisionTimer = 0;
    }
    /// <summary>
    /// Writes direction rather than newDirection, so Update's Lerp immediately starts pulling it
    /// back toward newDirection.
    /// </summary>
    public void RunToPieces(Vector2 pieceDirection)
    {
        movementDecisionTimer = 0;
        direction = pieceDirection;
        direction.Normalize();
    }
    /// <summary>
    /// Keeps a 0.8-unit margin inside the GameManager bounds. Sides are tested in the order right,
    /// left, top, bottom and only the first match is handled, so in a corner the x axis is
    /// corrected first.
    /// </summary>
    void checkBoundries()
    {
        if (transform.position.x > GameManager.Instance.max_x_position - 0.8f)
        {
            newDirection = left;
            // Setting the timer to 1 makes the first frame after leaving the edge run a decision
            // at once.
            stateTimer = 1f;
            isOnEdge = true;
        }
        else if (transform.position.x < GameManager.Instance.min_x_position + 0.8f)
        {
            newDirection = right;
            stateTimer = 1f;
            isOnEdge = true;
        }
        else if (transform.position.y > GameManager.Instance.max_y_position - 0.8f)
        {
            newDirection = down;
            stateTimer = 1f;
            isOnEdge = true;
        }
        else if (transform.position.y < GameManager.Instance.min_y_position + 0.8f)
        {
            newDirection = up;
            stateTimer = 1f;
            isOnEdge = true;
        }
        else
        {
            isOnEdge = false;
        }
    }

    /// <summary>
    /// Holds isRotating for aimTime to freeze decisions. With isAttacking false it is only a pause
    /// that protects a retreat heading. Otherwise it swings once the wait ends, if the ninja is
    /// alive, the nearest ninja is within 5.5 units and a swing is ready.
    /// </summary>
    IEnumerator attackTurner(float aimTime, bool isAttacking)
    {
        isRotating = true;
        yield return new WaitForSeconds(aimTime);
        isRotating = false;
        if (isAttacking && !ownerNinja.isDead && Vector2.Distance(ownerNinja.nearestNinja.transform.position, transform.position) < 5.5f && ownerNinja.canSwingSword)
        {
            ownerNinja.swingSword();
        }
    }

    /// <summary>
    /// Reacts only to Ninja-tagged colliders whose own object has no Ninja component; the other
    /// ninja's team is read from that collider's parent.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ninja"))
        {
            if (!collision.gameObject.GetComponent<Ninja>())
            {
                // Outside TEAM mode every such contact counts as hostile. In TEAM mode only a
                // different teamId does.
                if (GameManager.Instance.gameMode != GameManager.GameMode.TEAM || ownerNinja.teamId != collision.transform.parent.GetComponent<Ninja>().teamId)
                {
                    if (ownerNinja.canSwingSword)
                    {
                        // If a swing is ready, it swings after a 0.15–0.3 s delay and skips the
                        // retreat.
                        StartCoroutine(swingSword(Random.Range(0.15f, 0.3f)));
                        return;
                    }
                    if (ownerNinja.nearestNinja != null)
                    {
                        // With no swing ready, it turns away from the nearest ninja and holds that
                        // heading for 0.15–0.3 s.
                        newDirection = -(ownerNinja.nearestNinja.transform.position - ownerNinja.transform.position);
                        newDirection.Normalize();
                        StartCoroutine(attackTurner(Random.Range(0.15f, 0.3f), false));
                        return;
                    }
                }
                else
                {
                    // On touching a teammate, it steers along its own local right axis.
                    newDirection = ownerNinja.transform.right;
                    newDirection.Normalize();
                }
            }
        }
    }

    /// <summary>
    /// Swings once the delay ends without re-reading isDead or canSwingSword, unlike the turner
    /// coroutines.
    /// </summary>
    IEnumerator swingSword(float time)
    {
        yield return new WaitForSeconds(time);
        ownerNinja.swingSword();
    }
}

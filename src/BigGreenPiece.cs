/*
 * Drives a pooled enemy blob that spawns away from the player, wanders, and chases ninjas. On
 * enable it picks a spawn point, resets its state and starts two endless coroutines: one
 * re-targets every 0.1 s and switches between Idle and Attacking, and the other plays a
 * squash-and-stretch loop. Update keeps the heading inside the arena bounds each frame, runs the
 * current state's AI every 0.2 s and applies direction times movementSpeed as velocity. A second
 * TakeDamage or touching a ninja calls die, which hides the body, plays the death effect and
 * returns the object to PoolManager; a kill by a ninja also awards score and scatters three
 * pieces.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class BigGreenPiece : MonoBehaviour
{
    public enum AIState {Idle, Attacking};
    public AIState state;

    Vector3 tempScale;

    /// <summary>
    /// idleSpeed is used while wandering and attackSpeed once within 3 units of the target;
    /// slowdownTime is passed to a ninja that touches this object.
    /// </summary>
    public float idleSpeed, attackSpeed, slowdownTime;
    public Transform healthSprite;
    public GameObject dieEffect;
    public GameObject body;
    public GameObject healthbar;
    public Color pieceColor;

    Vector3 cross, pieceDirection;
    Vector2 direction, newPosition;
    Rigidbody2D rgbd;
    Ninja nearestNinja;
    BoxCollider2D thisCollider;
    float dist;
    float movementSpeed;
    float stateTimer;
    /// <summary>
    /// Counts down by 0.2 per AI tick; a new wander direction is chosen when it reaches zero.
    /// </summary>
    float movementDecisionTimer;
    float angle;
    int damageCount;
    int tryCount;
    bool canSpawn;
    bool isDead;
    bool isWaiting;
    Spine.Unity.SkeletonAnimation dieEffectAnimation;
    Renderer pieceRenderer;
    Ninja collidedNinja;
    private Vector3 tempHealthScale;
    private Vector3 tempPosition;
    private Vector2 tempDirection;
    private int numberOfPieces;
    private GameObject[] pieceList;
    private float baseDegree;
    private float degree;
    private Vector3 dragPositionVector;

    void Awake()
    {
        rgbd = GetComponent<Rigidbody2D>();
        thisCollider = GetComponent<BoxCollider2D>();

        dieEffectAnimation = dieEffect.GetComponent<Spine.Unity.SkeletonAnimation>();
        // This is the die effect's renderer, checked later so the death animation plays only when
        // it is on screen.
        pieceRenderer = dieEffectAnimation.GetComponent<Renderer>();
    }

    void OnEnable()
    {
         // Random points inset 1 unit from the arena edges are rejected while closer than 15 units
         // to the player. After 75 tries the limit falls to 10, and after 150 tries any point is
         // taken, so the loop always ends. If the player is missing or inactive, dist keeps its
         // last value.
         newPosition.x = UnityEngine.Random.Range(GameManager.Instance.min_x_position + 1, GameManager.Instance.max_x_position - 1);
         newPosition.y = UnityEngine.Random.Range(GameManager.Instance.min_y_position + 1, GameManager.Instance.max_y_position - 1);

         tryCount = 0;
         calculateDistanceFromPlayer(newPosition);
         canSpawn = false;
         while (!canSpawn)
         {
             tryCount++;
             if (dist < 15)
             {
                 newPosition.x = UnityEngine.Random.Range(GameManager.Instance.min_x_position + 1, GameManager.Instance.max_x_position - 1);
                 newPosition.y = UnityEngine.Random.Range(GameManager.Instance.min_y_position + 1, GameManager.Instance.max_y_position - 1);
                 calculateDistanceFromPlayer(newPosition);
             }
             else
             {
                 canSpawn = true;
             }
             
             if (tryCount > 75)
             {
                 
                 // Runs in the same pass as the first check, so on a late try a point 12 units
                 // away is rerolled above and the new point is accepted if it is at least 10 units
                 // away.
                 if (dist < 10)
                 {
                     newPosition.x = UnityEngine.Random.Range(GameManager.Instance.min_x_position + 1, GameManager.Instance.max_x_position - 1);
                     newPosition.y = UnityEngine.Random.Range(GameManager.Instance.min_y_position + 1, GameManager.Instance.max_y_position - 1);
                     calculateDistanceFromPlayer(newPosition);
                 }
                 else
                 {
                     canSpawn = true;
                 }
             }
             
             if (tryCount > 150)
             {
                 canSpawn = true;
             }
             
         }

         transform.position = newPosition;

         // Restores the health, collider and visuals that die turned off before the coroutines
         // restart.
         resetValues();

         StartCoroutine(idleAnim());
         StartCoroutine(getNearestNinja());
    }

    private void Update()
    {
        if (gameObject.activeSelf && !isWaiting)
        {
            checkBoundries();

            // AI decisions run on a fixed 0.2 s tick, which the MovementAI countdown relies on,
            // while velocity is still applied every frame.
            stateTimer += Time.deltaTime;

            if (stateTimer > 0.2f)
            {
                stateTimer = 0;

                switch (state)
                {
                    case AIState.Idle:
                        MovementAI();
                        break;
                    case AIState.Attacking:
                        AttackAI();
                        break;
                    default:
                        break;
                }
            }

            if (isDead == false)
            {
                // Velocity is written every frame, so heading changes from checkBoundries take
                // effect at once.
                rgbd.velocity = direction * movementSpeed;

            }
            else
                rgbd.velocity = Vector2.zero;
        }
    }

    void MovementAI()
    {
        // Idle drops back to idleSpeed. A timer of 0.5 to 2.5 s means the next direction comes
        // after about 3 to 13 ticks.
        movementSpeed = idleSpeed;

        movementDecisionTimer -= 0.2f;
        if (movementDecisionTimer <= 0)
        {
            movementDecisionTimer = UnityEngine.Random.Range(0.5f, 2.5f);

            getRandomDirection();
        }
    }

    void AttackAI()
    {
        // Does nothing once the target is dead. Speed rises to attackSpeed only inside 3 units and
        // is not lowered here, so it stays raised until the next Idle tick.
        if (!nearestNinja.isDead)
        {
            if (Vector3.Distance(transform.position, nearestNinja.transform.position) < 3)
                movementSpeed = attackSpeed;

            direction = nearestNinja.transform.position - transform.position;
            direction.Normalize();
        }
    }

    void resetValues()
    {
        isDead = false;
        damageCount = 0;
        movementDecisionTimer = 0;

        movementSpeed = idleSpeed;

        getRandomDirection();
        transform.localScale = Vector3.one;
        healthSprite.localScale = Vector3.one;
        body.SetActive(true);
        healthbar.SetActive(true);
        thisCollider.enabled = true;
        dieEffect.SetActive(false);
        isWaiting = false;
    }

    private void checkBoundries()
    {
        // Starts from the current velocity's heading, then forces the axis that left the arena to
        // point back inside. Only the first bound hit in this if-chain is corrected per frame; for
        // example, past max_x a heading of (0.6, 0.8) becomes (-0.6, 0.8).
        direction = rgbd.velocity;
        direction.Normalize();

        if (transform.position.x > GameManager.Instance.max_x_position)
        {

            tempDirection = direction;
            tempDirection.x = -Mathf.Abs(tempDirection.x);
            tempDirection.Normalize();
            direction = tempDirection;
        }
        else if (transform.position.x < GameManager.Instance.min_x_position)
        {

            tempDirection = direction;
            tempDirection.x = Mathf.Abs(tempDirection.x);
            tempDirection.Normalize();
            direction = tempDirection;
        }
        else if (transform.position.y > GameManager.Instance.max_y_position)
        {

            tempDirection = direction;
            tempDirection.y = -Mathf.Abs(tempDirection.y);
            tempDirection.Normalize();
            direction = tempDirection;
        }
        else if (transform.position.y < GameManager.Instance.min_y_position)
        {

            tempDirection = direction;
            tempDirection.y = Mathf.Abs(tempDirection.y);
            tempDirection.Normalize();
            direction = tempDirection;
        }
    }

    void calculateDistanceFromPlayer(Vector2 tempPosition)
    {
        // dist is left unchanged when there is no active player.
        if (PlayerController.Instance != null && PlayerController.Instance.gameObject.activeSelf)
            dist = Vector2.Distance(PlayerController.Instance.gameObject.transform.position, tempPosition);
    }

    IEnumerator getNearestNinja()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            // The player takes priority when alive and within 8 units. Otherwise the nearest ninja
            // from AIManager, which may also be the player, is attacked when closer than 8 units.
            if (PlayerController.Instance != null && PlayerController.Instance.gameObject.activeSelf && !PlayerController.Instance.playerNinja.isDead && Vector2.Distance(PlayerController.Instance.transform.position, transform.position) <= 8)
            {
                nearestNinja = PlayerController.Instance.playerNinja;
                state = AIState.Attacking;
            }
            else
            {
                // Passing isNinja false skips the name, team and range filters.
                nearestNinja = AIManager.Instance.requestClosestNinja(transform.position, null, false);

                if (nearestNinja != null)
                {
                    if (nearestNinja.gameObject.activeSelf)
                    {
                        if (Vector2.Distance(nearestNinja.transform.position, transform.position) < 8)
                        {
                            state = AIState.Attacking;
                        }

                        else
                            state = AIState.Idle;
                    }
                    else
                        state = AIState.Idle;
                }
                else
                    state = AIState.Idle;
            }
        }
    }

    IEnumerator idleAnim()
    {
        while (true)
        {
            if (isDead == false && this.gameObject.activeSelf)
            {
                // From scale 1, x grows and y shrinks by 0.02 per step to about 1.2 by 0.8 over
                // roughly ten steps, then reverses down to about 0.8 by 1.2. Each 0.01 s wait
                // lasts at least one frame.
                tempScale = body.transform.localScale;

                while (body.transform.localScale.x < 1.2f)
                {
                    // A death mid-cycle breaks out and leaves the body at its current stretch.
                    if (isDead)
                        break;

                    tempScale.x += 0.02f;
                    tempScale.y -= 0.02f;

                    body.transform.localScale = tempScale;

                    yield return new WaitForSeconds(0.01f);
                }
                yield return new WaitForSeconds(0.01f);

                while (body.transform.localScale.x > 0.8f)
                {
                    if (isDead)
                        break;

                    tempScale.x -= 0.02f;
                    tempScale.y += 0.02f;

                    body.transform.localScale = tempScale;

                    yield return new WaitForSeconds(0.01f);
                }
            }

            yield return new WaitForSeconds(0.01f);
        }
    }

    public void TakeDamage(Ninja offensiveNinja)
    {
        damageCount++;

        // The bar shows half width after a hit. The second hit kills, and the first pushes the
        // object away from the attacker.
        tempHealthScale = Vector3.one;
        tempHealthScale.x = 0.5f;
        healthSprite.localScale = tempHealthScale;

        if (damageCount == 2)
            die(offensiveNinja, true);
        else
            StartCoroutine(pushBack(offensiveNinja.transform.position));


    }

    IEnumerator pushBack(Vector3 ninjaTransform)
    {
        // The target is 4 units from here, directly away from the attacker. Each frame moves
        // deltaTime*10 of the remaining gap, about 1/6 at 60 fps, so getting within 1 unit takes
        // about 8 frames.
        tempPosition = transform.position - ninjaTransform;
        tempPosition.Normalize();
        tempPosition *= 4;
        tempPosition += transform.position;

        while (Vector3.Distance(transform.position, tempPosition) > 1)
        {
            transform.position = Vector3.Lerp(transform.position, tempPosition, Time.deltaTime * 10);
            yield return null;
        }
    }

    public void die(Ninja offensiveNinja, bool killedByNinja)
    {
        // isDead zeroes velocity in Update and stops the idle animation. The collider is disabled
        // below, so no further hits or contacts register.
        isDead = true;
        isWaiting = false;

        if (killedByNinja)
        {
            // Only a kill by a ninja rewards score, counts toward the player's kill totals and
            // splits the body. Touching a ninja ends this object with no reward.
            offensiveNinja.gainScore(GameManager.Instance.minSwordSize, false);
            if (offensiveNinja == GameManager.Instance.player)
            {
                GameManager.Instance.playerSlimeKillCount++;
                SaveManager.Instance.AddSlimeKillProgressCount(1);
            }

            // Pieces fly away from the killer.
            pieceDirection = transform.position - offensiveNinja.transform.position;

            divideIntoPieces(pieceDirection.normalized);

        }

        body.SetActive(false);
        healthbar.SetActive(false);
        thisCollider.enabled = false;

        StartCoroutine(dieEffectCourutine());
    }

    IEnumerator dieEffectCourutine()
    {
        dieEffect.SetActive(true);
        // Waits a frame so the newly enabled effect's visibility is known. The animation plays
        // only if it is on screen, and the object returns to the pool after 0.6 s either way.
        yield return new WaitForEndOfFrame();

        if (pieceRenderer.isVisible)
        {
            dieEffectAnimation.Skeleton.SetToSetupPose();
            dieEffectAnimation.state.SetAnimation(0, "animation", false);
        }

        yield return new WaitForSeconds(0.6f);

        dieEffect.SetActive(false);

        PoolManager.Instance.Despawn(gameObject);
    }

    void getRandomDirection()
    {
        // A random point inset 7 units from each edge is chosen and direction points at it, so
        // wandering tends back toward the arena's interior.
        tempDirection = new Vector2(UnityEngine.Random.Range(GameManager.Instance.min_x_position + 7, GameManager.Instance.max_x_position - 7), UnityEngine.Random.Range(GameManager.Instance.min_y_position + 7, GameManager.Instance.max_y_position - 7));
        tempDirection.x -= transform.position.x;
        tempDirection.y -= transform.position.y;
        tempDirection.Normalize();

        direction = tempDirection;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Contact with a living ninja slows it for slowdownTime and kills this object without
        // scoring.
        if (collision.gameObject.CompareTag("Ninja") && collision.gameObject.GetComponent<Ninja>())
        {
            collidedNinja = collision.gameObject.GetComponent<Ninja>();

            if (!collidedNinja.isDead)
            {
                collidedNinja.slowdown(slowdownTime);

                die(collidedNinja, false);
            }
        }
        else if ((collision.gameObject.CompareTag("LittleGreenPiece") || collision.gameObject.CompareTag("BigGreenPiece") || collision.gameObject.CompareTag("Tree")))
        {
            // Bumping into other pieces or trees while idling picks a fresh heading.
            if (collision.gameObject.activeSelf && state == AIState.Idle && !isWaiting)
            {
                getRandomDirection();
            }
        }
    }

    public void divideIntoPieces(Vector3 divideDirection)
    {
        numberOfPieces = 3;
        pieceList = null;
        pieceList = new GameObject[numberOfPieces];
        // Integer division gives 100 / 4 = 25, so pieces i = 0, 1 and 2 are rotated by 0, -25 and
        // +50 degrees from divideDirection.
        baseDegree = 100 / (numberOfPieces + 1);

        for (int i = 0; i < numberOfPieces; ++i)
        {
            pieceList[i] = PoolManager.Instance.Spawn("Piece", new Vector2(transform.position.x, transform.position.y), Quaternion.identity);
            degree = baseDegree * i;
            pieceList[i].transform.GetComponent<SpriteRenderer>().color = pieceColor;
            dragPositionVector = divideDirection;
            dragPositionVector = Quaternion.Euler(0, 0, degree * Mathf.Pow(-1, i)) * dragPositionVector;
            // die passes a normalized direction, so each push has a magnitude of 600 to 800.
            pieceList[i].GetComponent<Rigidbody2D>().AddForce(dragPositionVector * 400 * UnityEngine.Random.Range(1.5f, 2f));
        }
    }
}

/*
 * Drives a small slime enemy taken from a pool. On enable it picks a random spawn point away from
 * the player, resets its state and starts two coroutines: a squash-and-stretch body animation and
 * a target search that switches it between wandering and chasing. Update runs the matching AI
 * every 0.2 s and applies velocity each frame. Touching a ninja slows that ninja and kills the
 * slime. A kill by a ninja scores, counts and splits it into two pooled pieces; either way a death
 * effect plays before the object is despawned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class LittleGreenPiece : MonoBehaviour {
    public enum AIState { Idle, Attacking }
    /// <summary>
    /// Set only by getNearestNinja; Update reads it every 0.2 s to choose between wandering and
    /// chasing.
    /// </summary>
    public AIState state;

    private Vector3 tempScale;
    private Vector3 cross;
    private Vector3 pieceDirection;
    private Vector2 direction;
    private Vector2 newPosition;
    private Rigidbody2D rgbd;
    private Ninja nearestNinja;
    private BoxCollider2D thisCollider;

    /// <summary>
    /// Distance from the player to the candidate spawn point; it changes only while a player is
    /// active, otherwise it keeps its last value.
    /// </summary>
    private float dist;

    public float idleSpeed;
    public float attackSpeed;
    public float slowdownTime;

    public GameObject dieEffect;
    public GameObject body;
    public GameObject healthbar;
    public Color pieceColor;

    private float movementSpeed;
    private float stateTimer;
    private float movementDecisionTimer;
    private float angle;

    private int tryCount;

    private bool canSpawn;
    private bool isDead;
    private bool isWaiting;

    private Ninja collidedNinja;
    private SkeletonAnimation dieEffectAnimation;
    private Renderer pieceRenderer;
    private Vector2 tempDirection;

    private int numberOfPieces;
    private GameObject[] pieceList;
    private float baseDegree;
    private float degree;
    private Vector3 dragPositionVector;

    private void Awake()
    {
        rgbd = GetComponent<Rigidbody2D>();
        thisCollider = GetComponent<BoxCollider2D>();
        dieEffectAnimation = dieEffect.GetComponent<SkeletonAnimation>();
        pieceRenderer = dieEffectAnimation.GetComponent<Renderer>();
    }

    void OnEnable()
    {
        // Spawn search by rejection: candidates stay one unit inside the bounds. For the first 75
        // tries a point must be at least 15 units from the player; after 75 tries 10 units is
        // enough; after 150 tries any point is taken, so the loop always ends.
        newPosition.x = Random.Range(GameManager.Instance.min_x_position + 1, GameManager.Instance.max_x_position - 1);
        newPosition.y = Random.Range(GameManager.Instance.min_y_position + 1, GameManager.Instance.max_y_position - 1);
        tryCount = 0;
        calculateDistanceFromPlayer(newPosition);
        canSpawn = false;
        while (!canSpawn)
        {
            tryCount++;
            if (dist < 15)
            {
                newPosition.x = Random.Range(GameManager.Instance.min_x_position + 1, GameManager.Instance.max_x_position - 1);
                newPosition.y = Random.Range(GameManager.Instance.min_y_position + 1, GameManager.Instance.max_y_position - 1);
                calculateDistanceFromPlayer(newPosition);
            }
            else
            {
                canSpawn = true;
            }
            
            if (tryCount > 75)
            {
                if (dist < 10)
                {
                    newPosition.x = Random.Range(GameManager.Instance.min_x_position + 1, GameManager.Instance.max_x_position - 1);
                    newPosition.y = Random.Range(GameManager.Instance.min_y_position + 1, GameManager.Instance.max_y_position - 1);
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
        resetValues();
        // Coroutines stop when the pool deactivates the object, so both are started again on every
        // enable.
        StartCoroutine(idleAnim());
        StartCoroutine(getNearestNinja());
    }

    private void Update()
    {
        if (gameObject.activeSelf && !isWaiting)
        {
            checkBoundries();
            stateTimer += Time.deltaTime;

            // AI decisions run every 0.2 s, while velocity is applied every frame from the last
            // chosen direction and speed.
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
                }
            }

            // A dead piece is held still while its death effect plays.
            if (!isDead)
            {
                rgbd.velocity = direction * movementSpeed;
            }
            else
            {
                rgbd.velocity = Vector2.zero;
            }
        }
    }

    private void MovementAI()
    {

        movementSpeed = idleSpeed;
        // Subtracts the 0.2 s tick length, so a new wander direction is picked after a random 0.5
        // to 2.5 s.
        movementDecisionTimer -= 0.2f;
        if (movementDecisionTimer <= 0)
        {
            movementDecisionTimer = Random.Range(0.5f, 2.5f);
            getRandomDirection();
                               
        }
    }

    private void AttackAI()
    {

        if (!nearestNinja.isDead)
        {
            // attackSpeed applies only within 3 units. Further out, the piece keeps whatever speed
            // it had while still steering at the ninja.
            if (Vector3.Distance(transform.position, nearestNinja.transform.position) < 3)
            {
                movementSpeed = attackSpeed;
            }

            direction = nearestNinja.transform.position - transform.position;
            direction.Normalize();
        }
    }

    /// <summary>
    /// Restores a pooled piece to its live state after die switched the body, health bar and
    /// collider off.
    /// </summary>
    void resetValues()
    {
        isDead = false;
        movementDecisionTimer = 0;
        movementSpeed = idleSpeed;
        transform.localScale = Vector3.one;
        body.SetActive(true);
        healthbar.SetActive(true);
        thisCollider.enabled = true;
        dieEffect.SetActive(false);
        isWaiting = false;
    }

    /// <summary>
    /// Only the first out-of-bounds axis is handled per frame. That direction component is turned
    /// back inward, e.g. (0.6, 0.8) past max_x becomes (-0.6, 0.8), then normalized again.
    /// </summary>
    void checkBoundries()
    {
        if(transform.position.x > GameManager.Instance.max_x_position)
        {
            tempDirection = direction;
            tempDirection.x = -Mathf.Abs(tempDirection.x);
            tempDirection.Normalize();
            direction = tempDirection;
        }
        else if(transform.position.x < GameManager.Instance.min_x_position)
        {
            tempDirection = direction;
            tempDirection.x = Mathf.Abs(tempDirection.x);
            tempDirection.Normalize();
            direction = tempDirection;
        }
        else if(transform.position.y > GameManager.Instance.max_y_position)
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

    private void calculateDistanceFromPlayer(Vector2 tempPosition)
    {
        if(PlayerController.Instance != null && PlayerController.Instance.gameObject.activeSelf)
        {
            dist = Vector2.Distance(PlayerController.Instance.gameObject.transform.position, tempPosition);
        }
    }

    /// <summary>
    /// Every 0.1 s picks a target. The player wins when alive and within 8 units; otherwise the
    /// closest ninja from AIManager is chased if it is active and under 8 units away, else the
    /// piece wanders.
    /// </summary>
    IEnumerator getNearestNinja()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            if (PlayerController.Instance != null && PlayerController.Instance.gameObject.activeSelf && !PlayerController.Instance.playerNinja.isDead &&
                Vector2.Distance(PlayerController.Instance.transform.position, this.transform.position) <= 8)
            {
                nearestNinja = PlayerController.Instance.playerNinja;
                state = AIState.Attacking;
            }
            else
            {
                nearestNinja = AIManager.Instance.requestClosestNinja(this.transform.position, null, false, 0);

                if (nearestNinja != null)
                {
                    if (nearestNinja.gameObject.activeSelf)
                    {
                        if (Vector2.Distance(nearestNinja.transform.position, this.transform.position) < 8)
                        {
                            state = AIState.Attacking;
                        }
                        else
                        {
                            state = AIState.Idle;
                        }
                    }
                    else
                    {
                        state = AIState.Idle;
                    }
                }
                else
                {
                    state = AIState.Idle;
                }
            }
        }
    }

    /// <summary>
    /// Body x scale grows by 0.04 every 0.01 s, while y shrinks by the same amount, until x reaches
    /// 1.2; then it reverses until x falls to 0.8. Death breaks out of either stage.
    /// </summary>
    IEnumerator idleAnim()
    {
        while (true)
        {
            if (!isDead && gameObject.activeSelf)
            {
                tempScale = body.transform.localScale;
                while (body.transform.localScale.x < 1.2f)
                {
                    if (isDead)
                    {
                        break;
                    }
                    tempScale.x += 0.04f;
                    tempScale.y -= 0.04f;
                    body.transform.localScale = tempScale;
                    yield return new WaitForSeconds(0.01f);
                }

                yield return new WaitForSeconds(0.01f);

                while (body.transform.localScale.x > 0.8f)
                {
                    if (isDead)
                    {
                        break;
                    }
                    tempScale.x -= 0.04f;
                    tempScale.y += 0.04f;
                    body.transform.localScale = tempScale;
                    yield return new WaitForSeconds(0.01f);
                }
            }

            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// There are two kill paths. With killedByNinja, the killer gains score, player kills are
    /// counted and the piece splits away from the killer; a collision kill only plays the effect.
    /// Either way the body, health bar and collider go off at once, so no further collisions occur.
    /// </summary>
    public void die(Ninja offensiveNinja, bool killedByNinja)
    {
        isDead = true;
        isWaiting = false;
        if (killedByNinja)
        {
            offensiveNinja.gainScore(GameManager.Instance.minSwordSize, false, 0);
            if (offensiveNinja == GameManager.Instance.player)
            {
                GameManager.Instance.playerSlimeKillCount++;
                SaveManager.Instance.AddSlimeKillProgressCount(1);
            }
            // Pieces fly along the line from the killer through this piece.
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
        // Waits for the end of the frame after enabling the effect so the renderer's visibility
        // reflects this frame; the animation restarts only when on screen.
        yield return new WaitForEndOfFrame();

        if (pieceRenderer.isVisible)
        {
            dieEffectAnimation.Skeleton.SetToSetupPose();
            dieEffectAnimation.state.SetAnimation(0, "animation", false);
        }

        // After 0.6 s the effect is hidden and the object returns to the pool, which also ends
        // this piece's coroutines.
        yield return new WaitForSeconds(0.6f);
        dieEffect.SetActive(false);
        PoolManager.Instance.Despawn(this.gameObject);
    }
    
    void getRandomDirection()
    {
        // Aims at a random point at least 7 units inside the bounds, so wandering pieces tend back
        // toward the middle of the area.
        tempDirection = new Vector2(Random.Range(GameManager.Instance.min_x_position + 7, GameManager.Instance.max_x_position - 7), Random.Range(GameManager.Instance.min_y_position + 7, GameManager.Instance.max_y_position - 7));
        tempDirection.x -= transform.position.x;
        tempDirection.y -= transform.position.y;
        tempDirection.Normalize();
        direction = tempDirection;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ninja") && collision.gameObject.GetComponent<Ninja>() != null)
        {
            collidedNinja = collision.gameObject.GetComponent<Ninja>();
            if(!collidedNinja.isDead)
            {
                // Touching a live ninja slows it and kills this piece without score or split.
                collidedNinja.slowdown(slowdownTime);
                this.die(collidedNinja, false);
            }
        }
        else if(collision.gameObject.CompareTag("LittleGreenPiece") || collision.gameObject.CompareTag("BigGreenPiece") || collision.gameObject.CompareTag("Tree"))
        {
            // Bumping another piece or a tree while wandering picks a new direction.
            if (collision.gameObject.activeSelf && state == AIState.Idle && !isWaiting)
            {
                getRandomDirection();
            }
        }
    }

    public void divideIntoPieces(Vector3 divideDirection)
    {
        numberOfPieces = 2;
        pieceList = null;
        pieceList = new GameObject[numberOfPieces];
        // Integer division: 100 / 3 gives 33, so piece 0 keeps divideDirection and piece 1 is
        // turned by 33 * (-1)^1 = -33 degrees.
        baseDegree = 100 / (numberOfPieces + 1);

        for (int i = 0; i < numberOfPieces; i++)
        {
            pieceList[i] = PoolManager.Instance.Spawn("Piece", new Vector2(transform.position.x, transform.position.y), Quaternion.identity);
            degree = baseDegree * i;
            pieceList[i].transform.GetComponent<SpriteRenderer>().color = pieceColor;
            dragPositionVector = divideDirection;
            dragPositionVector = Quaternion.Euler(0, 0, degree * Mathf.Pow(-1, i)) * dragPositionVector;
            // Force is the unit direction times 400 times a random 1.5 to 2, a magnitude of 600 to
            // 800.
            pieceList[i].GetComponent<Rigidbody2D>().AddForce(dragPositionVector * 400 * Random.Range(1.5f, 2f));
        }
    }

}

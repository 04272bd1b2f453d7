/*
 * A pooled pickup. When a living ninja's trigger touches it, the ninja gains score scaled from
 * GameManager.minSwordSize and updates its sword, and pickups by the player are counted for the
 * session and in saved progress. The piece then returns to PoolManager. Pieces left unseen for
 * over ten seconds also go back to the pool, and a piece past the arena bounds has its velocity
 * zeroed.
 */
using UnityEngine;

public class Piece : MonoBehaviour
{
    private float timer;
    private SpriteRenderer sprt;
    private Ninja collidedNinja;
    private Vector3 spawnPosition;
    private Vector3 tempPosition;
    private Rigidbody2D rgbd;

    private void Awake()
    {
        sprt = GetComponent<SpriteRenderer>();
        rgbd = GetComponent<Rigidbody2D>();
    }
    private void Update()
    {
        timer += Time.deltaTime;
        // After ten seconds the piece is despawned only while no camera renders it; a visible
        // piece keeps being checked every frame.
        if (timer > 10f)
        {
            if (!sprt.isVisible)
            {
                timer = 0f;
                PoolManager.Instance.Despawn(gameObject);
            }
        }

        if (isHitBorder())
            rgbd.velocity = Vector2.zero;
    }

    private bool isHitBorder()
    {
        tempPosition = transform.position;
        if (tempPosition.x < -46f || tempPosition.x > 46f ||
            tempPosition.y < -46.4f || tempPosition.y > 45.9f)
        {
            return true;
        }
        return false;
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Ninja"))
        {
            // The Ninja component is looked up on the parent of the colliding object, not on the
            // collider itself.
            collidedNinja = other.transform.parent.GetComponent<Ninja>();
            if (!collidedNinja.isDead)
            {
                timer = 0f;
                // Score gain is minSwordSize / 40, e.g. a size of 80 gives 2.
                collidedNinja.gainScore(GameManager.Instance.minSwordSize / 40f, false, 0);
                if(collidedNinja == GameManager.Instance.player)
                {
                    GameManager.Instance.playerCollectPieceCount++;
                    SaveManager.Instance.AddCollectPieceProgressCount(1);
                }

                collidedNinja.updateSword();
                collidedNinja = null;
                PoolManager.Instance.Despawn(gameObject);
            }
        }
    }

}

/*
 * Handles a ninja's sword trigger. The owning Ninja is found three parents up when the sword is
 * enabled, and each trigger entry is dispatched by tag. A ninja hit kills the target when both are
 * alive and distinct, and the mode is not TEAM or the teams differ. The owner gains score, takes
 * the flag if the victim held it, and the victim splits into pieces pushed away from the sword.
 * Green pieces and walking trees take damage credited to the owner.
 */
using UnityEngine;

public class Sword : MonoBehaviour 
{
    Ninja ownerNinja;
    Ninja collidedNinja;
    Vector3 pieceDirection;

	void OnEnable () 
	{
        ownerNinja = transform.parent.parent.parent.GetComponent<Ninja>();
	}

    void OnTriggerEnter2D(Collider2D other)
    {
        // Matches only colliders that have no Ninja component themselves; the Ninja is read from
        // the collider's parent.
        if(other.CompareTag("Ninja") && !other.gameObject.GetComponent<Ninja>())
        {
            collidedNinja = other.transform.parent.GetComponent<Ninja>();
            if (!collidedNinja.isDead && collidedNinja != ownerNinja && !ownerNinja.isDead)
            {
                if(GameManager.Instance.gameMode != GameManager.GameMode.TEAM || ownerNinja.teamId != collidedNinja.teamId)
                {
                    pieceDirection = collidedNinja.transform.position - this.transform.position;
                    // The victim's sword collider is turned off before it dies, so it triggers no
                    // further hits.
                    collidedNinja.swordCollider.enabled = false;
                    collidedNinja.divideIntoPieces(pieceDirection.normalized);
                    ownerNinja.gainScore(collidedNinja.swordSize, true, collidedNinja.score);

                    if(collidedNinja.hasFlag) {
                        GameManager.Instance.ChangeNinjaWithFlag(ownerNinja);
                    }
                    collidedNinja.die(ownerNinja.transform.position);
                }
            }
        }
        else if (other.CompareTag("LittleGreenPiece") && other.gameObject.GetComponent<LittleGreenPiece>())
        {
            other.gameObject.GetComponent<LittleGreenPiece>().die(ownerNinja, true);
        }
        else if (other.CompareTag("BigGreenPiece") && other.gameObject.GetComponent<BigGreenPiece>())
        {
            other.gameObject.GetComponent<BigGreenPiece>().TakeDamage(ownerNinja);
        }
        else if (other.CompareTag("Tree") && other.gameObject.GetComponent<WalkingTree>())
        {
            pieceDirection = other.transform.position - this.transform.position;
            other.gameObject.GetComponent<WalkingTree>().TakeDamage(pieceDirection.normalized, ownerNinja);
        }
    }
}

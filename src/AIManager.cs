/*
 * Keeps scene-wide lists of ninjas, green pieces and trees in one shared instance, and answers
 * nearest-object queries by a linear scan of those lists. Each query keeps its running best in
 * instance fields that are overwritten on every call, so a result reflects only the list contents
 * at call time. Callers such as BigGreenPiece poll it repeatedly instead of keeping a result.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIManager : MonoBehaviour
{
    [HideInInspector]
    public static AIManager Instance;

    public List<Ninja> ninjas;
    public List<GameObject> greenPieces;
    public List<WalkingTree> trees;

    /// <summary>
    /// The first instance to wake becomes Instance; any later one removes only this component and
    /// leaves its GameObject in place.
    /// </summary>
    private void Awake()
    {
        if(Instance == null)
            Instance = this;
        else
            Destroy(this);
    }

    /// <summary>
    /// With isNinja true it skips the caller by name, inactive ninjas and, in team mode, ninjas
    /// with the same teamId, and only accepts ninjas closer than 100 units, so it returns null when
    /// none qualify. With isNinja false there is no name, team or range filter.
    /// </summary>
    public Ninja requestClosestNinja(Vector3 myPosition, string myName, bool isNinja, int myTeamId = 0)
    {
        if(isNinja)
        {
            nearestDistance = 100;
            nearestNinja = null;
            for(int i = 0; i < ninjas.Count; i++)
            {
                if(ninjas[i].ninjaName != myName && ninjas[i].gameObject.activeSelf)
                    {
                        if(GameManager.Instance.gameMode != GameManager.GameMode.TEAM || (myTeamId != ninjas[i].teamId) )
                        {
                            tempDistance = Vector3.Distance(ninjas[i].transform.position, myPosition);
                            if(tempDistance < nearestDistance)
                            {
                                nearestNinja = ninjas[i];
                                nearestDistance = tempDistance;
                            }
                        }
                    }

            }

        }
        else
        {
            // Seeds the search with the first entry without an activeSelf check, so an inactive
            // first ninja is still a possible result; the list must not be empty.
            nearestNinja = ninjas[0];
            nearestDistance = Vector3.Distance(ninjas[0].transform.position, myPosition);
            for(int i = 1; i < ninjas.Count; i++)
            {
                        if(ninjas[i].gameObject.activeSelf)
                        {
                            tempDistance = Vector3.Distance(ninjas[i].transform.position, myPosition);
                            if(tempDistance < nearestDistance)
                            {
                                nearestNinja = ninjas[i];
                                nearestDistance = tempDistance;
                            }
                        }
            }
        }


        return nearestNinja;
    }

    /// <summary>
    /// Scratch values shared by the lookups; each call overwrites them and none carry meaning
    /// between calls.
    /// </summary>
    float nearestDistance;
    float tempDistance;
    Ninja nearestNinja;
    float nearestGreenPieceDistance, tempNearestDistance;
    Transform nearestGreenPiece;
    float nearestTreeDistance, tempTreeDistance;
    Transform nearestTree;
    public Transform requestClosestGreenPiece(Vector3 myPosition)
    {
        // Like the tree lookup, this needs a non-empty list and starts from the first entry
        // whether or not it is active.
        nearestGreenPiece = greenPieces[0].transform;
        nearestGreenPieceDistance = Vector3.Distance(myPosition, nearestGreenPiece.position);

        for(int i = 1; i < greenPieces.Count; i++)
        {
            if(greenPieces[i].gameObject.activeSelf)
            {
                tempNearestDistance = Vector3.Distance(greenPieces[i].transform.position, myPosition);
                if(tempNearestDistance < nearestGreenPieceDistance)
                {
                    nearestGreenPiece = greenPieces[i].transform;
                    nearestGreenPieceDistance = tempNearestDistance;
                }
            }
        }
        return nearestGreenPiece;
    }


    public Transform requestClosestTree(Vector3 myPosition)
    {
        nearestTree = trees[0].transform;
        nearestTreeDistance = Vector3.Distance(myPosition, nearestTree.position);
        for(int i = 1; i < trees.Count; i++)
        {
            // Distance is computed for every tree, but only active trees can replace the current
            // best.
            tempTreeDistance = Vector3.Distance(trees[i].transform.position, myPosition);
            if(trees[i].gameObject.activeSelf)
            {
                if(tempTreeDistance < nearestTreeDistance)
                {
                    nearestTree = trees[i].transform;
                    nearestTreeDistance = tempTreeDistance;
                }                
            }

        }

        return nearestTree;
                

    }



}

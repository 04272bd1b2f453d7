using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps a pool of inactive copies per prefab, filled on Awake. A pool that keeps its population
/// brings a despawned object back into play after respawnDelay, which runs its OnEnable again.
/// </summary>
public class PoolManager : MonoBehaviour
{
    [System.Serializable]
    public class Pool
    {
        public string name;
        public GameObject prefab;
        public int size;
        public bool keepPopulation;
        public float respawnDelay;
        [System.NonSerialized] public List<GameObject> objects = new List<GameObject>();
    }

    public static PoolManager Instance;

    public List<Pool> pools;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(this);

        // Each copy is made active, so its Awake and first OnEnable run here, and is then put away.
        for (int i = 0; i < pools.Count; i++)
        {
            for (int j = 0; j < pools[i].size; j++)
            {
                GameObject obj = CreateObject(pools[i]);
                obj.SetActive(false);
                pools[i].objects.Add(obj);
            }
        }
    }

    GameObject CreateObject(Pool pool)
    {
        GameObject obj = Instantiate(pool.prefab, pool.prefab.transform.position, Quaternion.identity);
        obj.name = pool.name;
        obj.transform.parent = transform;
        return obj;
    }

    public GameObject Spawn(string poolName, Vector3 position, Quaternion rotation)
    {
        Pool pool = pools.Find(x => x.name == poolName);
        GameObject obj = pool.objects.Find(x => !x.activeSelf);

        if (obj == null)
        {
            obj = CreateObject(pool);
            obj.SetActive(false);
            pool.objects.Add(obj);
        }

        obj.transform.position = position;
        obj.transform.rotation = rotation;
        obj.SetActive(true);
        return obj;
    }

    public void Despawn(GameObject obj)
    {
        Pool pool = pools.Find(x => x.objects.Contains(obj));
        bool wasInPlay = obj.activeSelf;
        obj.SetActive(false);

        if (pool != null && pool.keepPopulation && wasInPlay)
        {
            StartCoroutine(Respawn(obj, pool.respawnDelay));
        }
    }

    IEnumerator Respawn(GameObject obj, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (!obj.activeSelf)
        {
            obj.SetActive(true);
        }
    }
}

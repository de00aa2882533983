/*
 * Keeps inactive instances of a set of prefab types for reuse. Awake pre-creates initObjectsAmount
 * copies of every prefab and files them under a child holder object. The getters take a free
 * instance out of objectPool, or instantiate a fresh one from a prefab when none is free.
 * putGameObjectIntoPool deactivates an instance and lists it again. objectPool therefore holds
 * only objects that are currently free, and a taken object stays out of it until it is returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Pool : MonoBehaviour {

    public int initObjectsAmount;
    public List<Poolable> objectPool;
    public List<Poolable> prefabs;

    private GameObject auxGO;
    private GameObject pooledEntities;
    /// <summary>
    /// Objects pooled or instantiated after the assignment are parented under the new holder;
    /// objects already pooled stay where they are.
    /// </summary>
    public GameObject PooledEntities {
        set {
            pooledEntities = value;
        }
    }

    void Awake () {
        objectPool = new List<Poolable>();
        pooledEntities = new GameObject("PooledEntities");
        pooledEntities.transform.parent = this.transform;
        // Example: 3 prefabs with initObjectsAmount 5 give 15 inactive instances, all in
        // objectPool before any request.
        for (int i = 0; i < prefabs.Count; i++) {
            for (int j = 0; j < initObjectsAmount; j++) {
                auxGO = (GameObject)GameObject.Instantiate(prefabs[i].gameObject, Vector3.zero, prefabs[i].gameObject.transform.rotation);
                auxGO.transform.parent = pooledEntities.transform;
                putGameObjectIntoPool(auxGO.GetComponent<Poolable>());
            }
        }
    }

    public GameObject getObjectFromPool(PoolableEnum objectToGet) {
        GameObject objectReturned = null;
        // A linear scan returns the first free instance of the type, and removing it from the list
        // keeps it from being handed out twice.
        for (int i = 0; i < objectPool.Count; i++) {
            if (objectPool[i].poolableType == objectToGet) {
                objectReturned = objectPool[i].gameObject;
                objectPool.RemoveAt(i);
                if (!objectReturned.activeSelf) {
                    objectReturned.SetActive(true);
                }
                return objectReturned;
            }
        }

        // Fresh instances are not added to objectPool; they join it only once they are passed to
        // putGameObjectIntoPool.
        for (int i = 0; i < prefabs.Count; i++) {
            if (prefabs[i].poolableType == objectToGet) {
                auxGO = (GameObject)GameObject.Instantiate(prefabs[i].gameObject, Vector3.zero, prefabs[i].gameObject.transform.rotation);
                auxGO.transform.parent = pooledEntities.transform;
                if (!auxGO.activeSelf) {
                    auxGO.SetActive(true);
                }
                return auxGO;
            }
        }
        // Reached only when no prefab carries the requested type.
        throw new PoolObjectNotFoundException();
    }

    public GameObject getRandomObjectFromPool() {
        GameObject objectReturned = null;
        if (objectPool.Count > 0) {
            // Random.Range with ints excludes its upper bound, so any index from 0 to Count-1 can
            // be chosen, whatever its type.
            int random = UnityEngine.Random.Range(0, objectPool.Count);
            objectReturned = objectPool[random].gameObject;
            objectPool.RemoveAt(random);
            return objectReturned;
        }

        int randomPrefab = UnityEngine.Random.Range(0, prefabs.Count);
        auxGO = (GameObject)GameObject.Instantiate(prefabs[randomPrefab].gameObject, Vector3.zero, prefabs[randomPrefab].gameObject.transform.rotation);
        auxGO.transform.parent = pooledEntities.transform;
        if (!auxGO.activeSelf) {
            auxGO.SetActive(true);
        }
        return auxGO;
    }

    public void putGameObjectIntoPool(Poolable poolable) {
        if (poolable.gameObject.activeSelf) {
            poolable.gameObject.SetActive(false);
        }

        objectPool.Add(poolable);

        // Reparenting gathers every returned object under the holder, whatever parent it had while
        // in use.
        poolable.gameObject.transform.parent = pooledEntities.transform;
    }
}

public class PoolObjectNotFoundException : System.Exception {
}

/*
 * Routes pool requests by type. On Awake it maps each prefab type of every listed Pool to that
 * Pool; getFromPool and putIntoPool then forward to the mapped Pool. The first controller to wake
 * becomes the static instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolsController : MonoBehaviour {

    public static PoolsController instance;

    public List<Pool> poolList;
    public Dictionary<PoolableEnum, Pool> poolPoolableDictionary;

    Pool auxPool;

    void Awake () {
        if (instance == null) {
            instance = this;
        }

        poolPoolableDictionary = new Dictionary<PoolableEnum, Pool>();

        initiDictionary();
    }

    void initiDictionary() {
        foreach (Pool pool in poolList) {
            foreach (Poolable poolable in pool.prefabs) {
                // Dictionary.Add throws on a repeated key, so each type may appear in only one
                // pool's prefabs.
                poolPoolableDictionary.Add(poolable.poolableType, pool);
            }
        }
    }

    public GameObject getFromPool(PoolableEnum type) {
        if (poolPoolableDictionary.TryGetValue(type, out auxPool)) {
            return auxPool.getObjectFromPool(type);
        }
        else {
            // A type that no listed pool carries gives null rather than an exception.
            return null;
        }
    }

    public void putIntoPool(Poolable poolable) {
        poolPoolableDictionary.TryGetValue(poolable.poolableType, out auxPool);
        auxPool.putGameObjectIntoPool(poolable);
    }

    public static PoolsController getInstance() {
        return instance;
    }
}

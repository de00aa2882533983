/*
 * Tags a GameObject with the PoolableEnum value that pools and the controller match on.
 */
using UnityEngine;

public class Poolable : MonoBehaviour {
    public PoolableEnum poolableType;
}

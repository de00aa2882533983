/*
 * Lets other code switch an implementing enemy's invisibility on or off.
 */
using UnityEngine;

public interface InvisibilableEnemyInterface {
    void makeInvisibleExternal(bool invisibleState);
}

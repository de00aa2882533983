/*
 * Base for passive skills: subclasses receive the player through initComponents and then use
 * usePassive.
 */
using UnityEngine;

public abstract class PassiveSkill : MonoBehaviour {

    protected PlayerController playerController;

    public abstract void initComponents(PlayerController player);

    public abstract void usePassive();
}

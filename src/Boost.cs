using UnityEngine;

/// <summary>
/// Base class of the boosts BoostCenterController finds on its children.
/// </summary>
public abstract class Boost : MonoBehaviour
{
    //Editor values
    public string id; //No se puede repertir en ninguno
    public string nameBoost;
    public Sprite icon; //Square icon
    /// <summary>
    /// Probabilities should sum to 1; if not, getBoostByProb may pick uniformly.
    /// </summary>
    public float probabilty; //Value: (0.0 - 1.0) and the sum of all boosts probs. TOTAL 1.
    public string descriptionGet; //explain what it does
    public string descriptionUse; //launchead when the boost its active

    public abstract void useBoost();
}

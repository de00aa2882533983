using UnityEngine;

/// <summary>
/// Phase A needs no hook into FinalStage because the phase ends when the activating pool has no
/// live enemies.
/// </summary>
public class FinalStageLevelA : MonoBehaviour {
    
	/*
	 * El level A no requiere un enganche con el FinalStage ya que sus enemigos en levels
	 * están organizados de tal manera que cuando no haya ningun enemigo vivo en el pool del
	 * activador que lo activa se termina la fase.
	 */
}

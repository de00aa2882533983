using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the Bits (Money) and Chips balances, scrambling the digits briefly whenever a balance
/// changes.
/// </summary>
public class MoneyUIController : MonoBehaviour {

	public Text bitsCounter;
	public Text chipsCounter;

	/// <summary>
	/// Only the first Shadow on the text is jittered, so the counter text needs at least one Shadow
	/// component.
	/// </summary>
	private Shadow[] bitsCounterShadows;
	private Vector2 bitsAuxVec2;
	private bool isBitsCounterAnimating;
	private float bitsCounterAnimTime;
	/// <summary>
	/// Length of the scramble in seconds. Unscaled time is used, so it still runs while timeScale
	/// is 0.
	/// </summary>
	private float bitsCounterAnimMaxTime = 0.3f;

	private Shadow[] chipsCounterShadows;
	private Vector2 chipsAuxVec2;
	private bool isChipsCounterAnimating;
	private float chipsCounterAnimTime;
	private float chipsCounterAnimMaxTime = 0.3f;

	void Awake() {

		// Inicializamos los arrays de componentes de los textos y las variables auxiliares
		bitsCounterShadows = bitsCounter.gameObject.GetComponents<Shadow> ();
		// Reused each frame to avoid allocating a new vector.
		bitsAuxVec2 = new Vector2 ();

		chipsCounterShadows = chipsCounter.gameObject.GetComponents<Shadow> ();
		chipsAuxVec2 = new Vector2 ();

		// Hacemos que este item reciba una notificacion cada vez que el dinero o los chipones del jugador cambien
		NotificationCenter.DefaultCenter.AddObserver(this, "moneyValueChanged");
		// Both observers are registered in Awake, so change notifications that arrive before Start
		// still update the counters.
		NotificationCenter.DefaultCenter.AddObserver(this, "chipsValueChanged");
	}

	void Start() {

		// Cargamos y animamos el valor del dinero actual
		updateMoneyValue();

		// Cargamos y animamos el valor de los chipones actual
		updateChipsValue();

	}

	void OnEnable() {
		if (isBitsCounterAnimating) {
			StartCoroutine (animateBitsCounter ());
		}
		if (isChipsCounterAnimating) {
			StartCoroutine (animateChipsCounter ());
		}
	}

	/// <summary>
	/// Method <c>updateMoneyValue</c> 
	/// Actualiza el valor de dinero mostrandolo de forma animada por pantalla.
	/// </summary>
	private void updateMoneyValue() {

		// Si el contador no esta animandose en estos momentos se llama a la corrutina para generar la animacion
		if (!isBitsCounterAnimating) {

			// While a scramble is running, further change notifications are ignored. The final
			// value is read when the scramble ends, so the latest balance is still shown.
			isBitsCounterAnimating = true;

			// The flag is set before StartCoroutine, so a re-entrant call cannot start a second
			// coroutine.
			StartCoroutine (animateBitsCounter ());
		}


	}

	/// <summary>
	/// Method <c>updateChipsValue</c> 
	/// Actualiza el valor de chipones mostrandolo de forma animada por pantalla.
	/// </summary>
	private void updateChipsValue() {

		// Si el contador no esta animandose en estos momentos se llama a la corrutina para generar la animacion
		if (!isChipsCounterAnimating) {

			// Same guard as for the Bits counter.
			isChipsCounterAnimating = true;

			// A coroutine stops when the GameObject is disabled; OnEnable starts it again while the
			// flag is still set.
			StartCoroutine (animateChipsCounter ());
		}


	}

	/// <summary>
	/// Coroutine <c>animateBitsCounter</c> 
	/// Genera una animacion aleatoria hasta llegar al valor real de dinero.
	/// </summary>
	/// <returns>
	/// Devuelve la corrutina.
	/// </returns>
	private IEnumerator animateBitsCounter() {

		// Inicializamos a tiempo
		bitsCounterAnimTime = bitsCounterAnimMaxTime;

		// Realizamos la animacion hasta llegar a 0 el tiempo
		while (bitsCounterAnimTime > 0f) {

			// Creamos un numero aleatorio de la longitud del numero de dinero que tenemos actualmente
			bitsCounter.text = Random.Range((int)Mathf.Pow(10, SavedDataController.instance.ScoreSavedData.Money.ToString().Length - 1), (int)Mathf.Pow(10, SavedDataController.instance.ScoreSavedData.Money.ToString().Length)).ToString();

			// Cambiamos ligeramente la posicion del texto para hacerlo todavia mas realista :)
			bitsAuxVec2.Set(Random.Range(-5f, 5f), Random.Range(-5f, 5f));
			// Offsets the shadow, not the text itself, by up to 5 units on each axis.
			bitsCounterShadows[0].effectDistance = bitsAuxVec2;

			// Se actualiza el contador de tiempo
			bitsCounterAnimTime -= Time.unscaledDeltaTime;

			// Waits one frame between random values.
			yield return null;
		}

		// Finalmente se actualiza el valor
		bitsCounter.text = SavedDataController.instance.ScoreSavedData.Money.ToString();

		// Y se reestablece la posición del texto de la sombra
		bitsAuxVec2.Set(1.5f, -1.5f);
		// Restores the resting offset of 1.5 units right and 1.5 down. This must match the
		// Shadow's designed offset.
		bitsCounterShadows[0].effectDistance = bitsAuxVec2;

		// Indicamos que la animacion ha terminado
		isBitsCounterAnimating = false;

	}

	/// <summary>
	/// Coroutine <c>animateChipsCounter</c> 
	/// Genera una animacion aleatoria hasta llegar al valor real de chipones.
	/// </summary>
	/// <returns>
	/// Devuelve la corrutina.
	/// </returns>
	private IEnumerator animateChipsCounter() {

		// Inicializamos a tiempo
		chipsCounterAnimTime = chipsCounterAnimMaxTime;

		// Realizamos la animacion hasta llegar a 0 el tiempo
		while (chipsCounterAnimTime > 0f) {

			// Creamos un numero aleatorio de la longitud del numero de chipones que tenemos actualmente
			chipsCounter.text = Random.Range((int)Mathf.Pow(10, SavedDataController.instance.ScoreSavedData.Chips.ToString().Length - 1), (int)Mathf.Pow(10, SavedDataController.instance.ScoreSavedData.Chips.ToString().Length)).ToString();

			// Cambiamos ligeramente la posicion del texto para hacerlo todavia mas realista :)
			chipsAuxVec2.Set(Random.Range(-5f, 5f), Random.Range(-5f, 5f));
			// Same jitter as the Bits counter.
			chipsCounterShadows[0].effectDistance = chipsAuxVec2;

			// Se actualiza el contador de tiempo
			chipsCounterAnimTime -= Time.unscaledDeltaTime;

			// Waits one frame between random values.
			yield return null;
		}

		// Finalmente se actualiza el valor
		chipsCounter.text = SavedDataController.instance.ScoreSavedData.Chips.ToString();

		// Y se reestablece la posición del texto de la sombra
		chipsAuxVec2.Set(1.5f, -1.5f);
		// Restores the same resting offset as the Bits counter.
		chipsCounterShadows[0].effectDistance = chipsAuxVec2;

		// Indicamos que la animacion ha terminado
		isChipsCounterAnimating = false;

	}

	/// <summary>
	/// Method <c>moneyValueChanged</c> 
	/// Recibe una notificacion sobre el cambio del dinero del jugador y actualiza el marcador.
	/// </summary>
	private void moneyValueChanged() {
		// Invoked by NotificationCenter by method name, so renaming this method breaks the
		// subscription.
		updateMoneyValue();
	}

	/// <summary>
	/// Method <c>chipsValueChanged</c> 
	/// Recibe una notificacion sobre el cambio del dinero de chipones del jugador y actualiza el marcador.
	/// </summary>
	private void chipsValueChanged() {
		// Invoked by NotificationCenter by method name as well.
		updateChipsValue();
	}
}

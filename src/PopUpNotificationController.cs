/*
 * Queues text popups and shows them one at a time on a UI panel. postNotification appends to a
 * list and starts the display coroutine only when none is running. The message on screen stays at
 * index 0 until its animation ends, so messages posted in the meantime wait behind it. Each
 * message widens the panel from 0 while the frame flashes white and the text fades in, holds, then
 * shrinks as the text fades out, followed by a short gap. All timing uses unscaled time, so popups
 * keep animating when the game's time scale changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PopUpNotificationController : MonoBehaviour {

    public static PopUpNotificationController instance;

    private List<string> pendingNotifications;
    /// <summary>
    /// Stays true while the coroutine runs and prevents a second coroutine from starting.
    /// </summary>
    private bool notificating;

    public RectTransform notificationTransform;
    public Text notificationText;
    private Image frameImage;

    private SoundFXController fxController;

    private float notificationHeight = 200f;
    private float notificationWidth = 1015f;
    private float expandTime = 0.2f;
    private float showtime = 3.5f;
    private float betweenNotificationTime = 0.5f;

    Vector2 auxVec2;
    Color auxColorText;
    Color colorFrame;
    Color auxColorFrame;

	// Use this for initialization
	void Awake () {
        // Each Awake overwrites instance, so the most recent controller receives posts.
        instance = this;
        notificationTransform.transform.parent.gameObject.SetActive(true);
        pendingNotifications = new List<string>();
        fxController = GetComponent<SoundFXController>();
        // The panel starts collapsed to zero width with fully transparent text.
        auxVec2 = new Vector2(0, notificationHeight);
        notificationTransform.sizeDelta = auxVec2;
        auxColorText = notificationText.color;
        auxColorText.a = 0;
        notificationText.color = auxColorText;
        frameImage = notificationTransform.GetComponent<Image>();
        colorFrame = frameImage.color;

    }

    /** Añade una notificacion a la cola de notificaciones que hay que mostrar */
    public void postNotification(string note) {
        pendingNotifications.Add(note);
        if (!notificating) {
            notificating = true;
            StartCoroutine(postNotificationCoroutine());
        }
    }

    private IEnumerator postNotificationCoroutine() {
        float timer = 0;
        // Loops until the queue is empty, so posts made while a message is showing are handled in
        // the same run.
        while (pendingNotifications.Count > 0) {
            timer = 0;
            notificationText.text = pendingNotifications[0];
            fxController.playClip("notificationPopUp");

            //Expansion (la mitad de tiempo)
            while (timer < expandTime) {
                timer += Time.unscaledDeltaTime;
                // Example: at timer 0.05 of 0.2, the width is 1015 × 0.25 ≈ 253.8 and the frame is
                // halfway to white.
                auxVec2.Set(Mathf.Lerp(0, notificationWidth, timer / expandTime), notificationHeight);
                notificationTransform.sizeDelta = auxVec2;
                if (timer < expandTime /2f) {
                    auxColorFrame = Color.Lerp(colorFrame, Color.white, timer / (expandTime/2));
                    frameImage.color = auxColorFrame;
                } else {
                    // In the second half the frame returns to its original colour while text alpha
                    // rises from 0 to 1.
                    auxColorFrame = Color.Lerp(Color.white, colorFrame, (timer - expandTime/2) / (expandTime / 2));
                    frameImage.color = auxColorFrame;
                    auxColorText.a = Mathf.Lerp(0, 1, (timer - expandTime/2) / (expandTime / 2));
                    notificationText.color = auxColorText;
                }
                yield return null;
            }

            //Mostrar

            timer = 0;
            // Holds the fully expanded message for 3.5 seconds.
            while (timer < showtime) {
                timer += Time.unscaledDeltaTime;
                yield return null;
            }

            //Ocultacion (un tercio de tiempo)
            timer = 0;
            while (timer < expandTime) {
                timer += Time.unscaledDeltaTime;
                auxVec2.Set(Mathf.Lerp(notificationWidth, 0, timer / expandTime), notificationHeight);
                notificationTransform.sizeDelta = auxVec2;
                // Text fades out during the first third of the shrink, about 0.067 seconds, so it
                // is gone before the panel becomes narrow.
                if (timer < expandTime / 3) {
                    auxColorText.a = Mathf.Lerp(1, 0, timer / (expandTime / 3));
                    notificationText.color = auxColorText;
                }
                yield return null;
            }

            // The message is removed only after hiding; one full cycle takes about 0.2 + 3.5 + 0.2
            // + 0.5 = 4.4 seconds.
            pendingNotifications.RemoveAt(0);
            // Like the animation, this gap uses unscaled time.
            yield return new WaitForSecondsRealtime(betweenNotificationTime);

        }
        notificating = false;
    }



}

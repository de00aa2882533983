/*
 * Shows progress as "current/max" text and a mask whose right edge is pulled in by the missing
 * fraction of a fixed 95.4-unit width. Example: 3 of 4 gives amount 0.25 and an offsetMax.x of
 * -23.85. A maximum of zero or less leaves the text and mask unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour {

    private int currentProgress;

    public int CurrentProgress
    {
        get { return currentProgress; }
        set { currentProgress = value; }
    }

    private int maxProgress;

    public int MaxProgress
    {
        get { return maxProgress; }
        set { maxProgress = value; }
    }

    private float rightDistance;
    private float leftDistance = 95.4f;

    public Text progressText;
    public RectTransform maskTransform;

    public void updateProgressBar(int currentProgress, int maxProgress)
    {
        CurrentProgress = currentProgress;
        MaxProgress = maxProgress;

        if (MaxProgress > 0)
        {
            progressText.text = this.currentProgress + "/" + this.maxProgress;

            float amount = 1 - ((float)this.currentProgress / this.maxProgress);

            maskTransform.offsetMin = new Vector2(0, 0);
            maskTransform.offsetMax = new Vector2(-(amount * leftDistance), 0);
        }
    }
}

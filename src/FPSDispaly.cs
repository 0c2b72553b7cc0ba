/*
 * Shows how many frames ran in each one-second window on a UI Text. The count is red at 15 or
 * fewer, the orange-yellow MEDIUM_FRAME_RATE_COLOR up to 20, and blue above that. When no Text is
 * set, the count is logged instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDispaly : MonoBehaviour
{
    private const int MEDIUM_FRAME_RATE = 20;
    private const int LOW_FRAME_RATE = 15;

    private static Color MEDIUM_FRAME_RATE_COLOR = new Color(255f / 255, 206f / 255, 0f, 1f);

    [SerializeField]
    private Text fpsField;

    private float elapsedTime;
    private float frameCount;

    private float delayToDisplay = 1f;

    private void OnEnable()
    {
        fpsField.text = "0";
        elapsedTime = 0f;

        frameCount = 0f;
    }

    private void Update()
    {
        elapsedTime += Time.deltaTime;
        frameCount++;

        if (elapsedTime >= delayToDisplay)
        {
            // Subtracting instead of zeroing carries leftover time into the next window, so the
            // windows stay close to one second apart.
            elapsedTime -= delayToDisplay;
            if (fpsField != null)
            {
                if (frameCount <= LOW_FRAME_RATE)
                {
                    fpsField.color = Color.red;
                }
                else if (frameCount <= MEDIUM_FRAME_RATE)
                {
                    fpsField.color = MEDIUM_FRAME_RATE_COLOR;
                }
                else
                {
                    fpsField.color = Color.blue;
                }

                fpsField.text = frameCount.ToString();
            }
            else
            {
                Debug.Log(frameCount + "fps");
            }
            frameCount = 0f;
        }
    }
}

/*
 * Runs a slide-in detail panel for one disease, with the same slide and fade as the authors panel,
 * but it reports to MainScreen's static methods. Init must be called first; it records the
 * starting x and the canvas groups and then deactivates the panel. Show resets the scroll to the
 * top as the slide begins and notifies MainScreen when the fade ends. Hide notifies MainScreen
 * only when it animates.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiseaseInfo : MonoBehaviour
{
    private const float ANIMATION_DURATION = 0.35f;
    private const float FADE_ANIMATION_DURATION = 0.5f;

    private float originalPositionX;

    [SerializeField]
    private Text contentField;
    [SerializeField]
    private Text titleField;
    [SerializeField]
    private FavoriteButton favoriteButton;
    [SerializeField]
    private ScrollRect scroll;

    private CanvasGroup[] canvasGroups;

    private bool hiding;

    public void Init()
    {
        hiding = false;

        RectTransform rectTransform = (RectTransform)transform;
        originalPositionX = rectTransform.anchoredPosition.x;

        canvasGroups = GetComponentsInChildren<CanvasGroup>(true);
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);

        LeanTween.cancel (gameObject);
        hiding = false;
        RectTransform rectTransform = (RectTransform)transform;
        Vector2 targetPosition = rectTransform.anchoredPosition;
        targetPosition = new Vector2(0, targetPosition.y);
        LTDescr descr = LeanTween.move(rectTransform, targetPosition, ANIMATION_DURATION);
        // Together with setOnCompleteOnStart(true), the completion callback runs when the move
        // starts, so the scroll jumps to the top before the content slides in.
        descr.setOnComplete(OnShowAnimationStart);
        descr.setOnCompleteOnStart(true);
        descr.setEase(LeanTweenType.easeOutQuart);

        descr = LeanTween.value(gameObject, 0, 1, FADE_ANIMATION_DURATION);
        descr.setEase(LeanTweenType.easeOutQuart);
        // Completion is tied to the 0.5 s fade, not the 0.35 s slide, so MainScreen is notified
        // only after both have finished.
        descr.setOnComplete(OnCompleteShow);
        descr.setOnUpdate((float alpha) =>
        {
            OnFadeAnimationUpdate(alpha);
        });
    }

    public void Hide(bool instantHide)
    {
        // An instant hide skips the MainScreen notification.
        if (!instantHide)
            MainScreen.OnDiseaseInfoHide();

        hiding = true;

        LeanTween.cancel (gameObject);
        RectTransform rectTransform = (RectTransform)transform;
        if(instantHide)
        {
            Vector2 newPosition = rectTransform.anchoredPosition;
            newPosition.x = originalPositionX;
            rectTransform.anchoredPosition = newPosition;

            OnCompleteHide();
        }
        else
        {
            Vector2 targetPosition = new Vector2(originalPositionX, rectTransform.anchoredPosition.y);
            LTDescr descr = LeanTween.move(rectTransform, targetPosition, ANIMATION_DURATION);
            descr.setOnComplete(OnCompleteHide);
            descr.setEase(LeanTweenType.easeOutQuart);

            descr = LeanTween.value(gameObject, 1, 0, FADE_ANIMATION_DURATION);
            descr.setEase(LeanTweenType.easeOutQuart);
            descr.setOnUpdate((float alpha) =>
            {
                OnFadeAnimationUpdate(alpha);
            });
        }
    }

    public bool IsVisible()
    {
        return gameObject.activeSelf;
    }

    public bool IsHiding()
    {
        return hiding;
    }

    /// <summary>
    /// A null disease changes nothing, and a null name or description keeps the text already shown.
    /// </summary>
    public void SetDisease(Disease disease)
    {
        if (disease != null)
        {
            if (disease.GetDescription() != null)
            {
                contentField.text = disease.GetDescription();
            }

            if (disease.GetName() != null)
            {
                titleField.text = disease.GetName();
            }

            favoriteButton.SetDisease(disease);
        }
    }

    private void OnFadeAnimationUpdate(float alpha)
    {
        for (int index = 0; index < canvasGroups.Length; ++index)
        {
            canvasGroups[index].alpha = alpha;
        }
    }
    private void OnShowAnimationStart()
    {
        // A vertical normalized position of 1 is the top of the ScrollRect.
        scroll.verticalNormalizedPosition = 1;
    }

    private void OnCompleteShow()
    {
        MainScreen.OnDiseaseInfoCompleteShow();

        hiding = false;
    }

    private void OnCompleteHide()
    {
        gameObject.SetActive(false);

        hiding = false;
    }
}

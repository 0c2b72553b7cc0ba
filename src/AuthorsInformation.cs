/*
 * Runs a slide-in panel with author details. LeanTween moves it between x = 0 (shown) and its
 * starting x (hidden) while fading every child CanvasGroup together. The panel tells
 * AppInformation when its slide-in finishes and as soon as a hide begins. Awake records the
 * starting x and the canvas groups, so Awake must have run before Show or Hide; Init only
 * deactivates the panel.
 */
using UnityEngine;

public class AuthorsInformation : MonoBehaviour
{
    /// <summary>
    /// The slide lasts 0.35 s and the fade 0.5 s, so OnCompleteHide fires when the slide ends,
    /// before the fade reaches zero.
    /// </summary>
    private const float ANIMATION_DURATION = 0.35f;
    private const float FADE_ANIMATION_DURATION = 0.5f;

    private float originalPositionX;

    /// <summary>
    /// Inactive children are included, so groups that are hidden at Awake still fade.
    /// </summary>
    private CanvasGroup[] canvasGroups;

    [SerializeField]
    private AppInformation appInformation;
    private bool hiding;

    protected void Awake()
    {
        RectTransform rectTransform = (RectTransform)transform;
        originalPositionX = rectTransform.anchoredPosition.x;

        canvasGroups = GetComponentsInChildren<CanvasGroup>(true);
    }

    public void Init()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);

        // Cancels any running tweens on this object, so an interrupted hide cannot later run
        // OnCompleteHide and deactivate a panel that is being shown.
        LeanTween.cancel(gameObject);
        hiding = false;
        RectTransform rectTransform = (RectTransform)transform;
        // Slides to x = 0 and keeps the current y.
        Vector2 targetPosition = new Vector2(0, rectTransform.anchoredPosition.y);
        LTDescr descr = LeanTween.move(rectTransform, targetPosition, ANIMATION_DURATION);
        descr.setEase(LeanTweenType.easeOutQuart);
        descr.setOnComplete(OnCompleteShow);

        descr = LeanTween.value(gameObject, 0, 1, FADE_ANIMATION_DURATION);
        descr.setEase(LeanTweenType.easeOutQuart);
        descr.setOnUpdate((float alpha) =>
        {
            OnFadeAnimationUpdate(alpha);
        });
    }

    public void Hide(bool instantHide = false)
    {
        // The header is restored at once, even for an instant hide.
        appInformation.OnAuthorInformationHide();
        hiding = true;

        LeanTween.cancel(gameObject);
        RectTransform rectTransform = (RectTransform)transform;
        // An instant hide jumps straight back to the original x and finishes in the same call;
        // alpha is left as it was, and Show fades in from 0 anyway.
        if (instantHide)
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
            descr.setEase(LeanTweenType.easeOutQuart);
            descr.setOnComplete(OnCompleteHide);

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
        // This stays true while the hide animation runs, which is why IsHiding exists.
        return gameObject.activeSelf;
    }

    public bool IsHiding()
    {
        return hiding;
    }

    private void OnFadeAnimationUpdate(float alpha)
    {
        for (int index = 0; index < canvasGroups.Length; ++index)
        {
            canvasGroups[index].alpha = alpha;
        }
    }

    private void OnCompleteShow()
    {
        hiding = false;
        appInformation.OnAuthorInformationShow();
    }

    private void OnCompleteHide()
    {
        hiding = false;
        gameObject.SetActive(false);
    }
}

/*
 * Shows a score popup. SetText writes a signed, colored value, and PlayScoreEffect slides the text
 * up from below its resting spot and then fades it out. Awake caches the text's RectTransform and
 * a CanvasGroup, and both later steps rely on them. Calling PlayScoreEffect again mid-animation
 * finishes the old play before the new one starts.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class ScoreEfect : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _scoteText;
    [SerializeField]
    private float moveDuration = 0.5f;
    [SerializeField]
    private float fadeDuration = 0.3f;
    [SerializeField]
    private float moveDistance = 50f;

    private CanvasGroup _canvasGroup;
    private RectTransform _rectTransform;
    private Tween _currentTween;

    private void Awake()
    {
        // If the text is unassigned, the cached fields stay null and PlayScoreEffect returns
        // without animating.
        if (_scoteText == null)
        {
            Debug.LogError("ScoreTextEffect: _scoteText is not assigned!");
            return;
        }

        _rectTransform = _scoteText.GetComponent<RectTransform>();
        _canvasGroup = _scoteText.GetComponent<CanvasGroup>();

        // A CanvasGroup is added when absent so the fade has an alpha to drive.
        if (_canvasGroup == null)
        {
            _canvasGroup = _scoteText.gameObject.AddComponent<CanvasGroup>();
        }
    }

    public void SetText(int score)
    {
        // For example, 5 gives "+5" and -3 gives "-3". Zero gets no sign and still shows green.
        _scoteText.text = score > 0 ? "+" + score.ToString() : score.ToString();

        Color targetColor = score >= 0 ? Color.green : Color.red;

        _scoteText.color = targetColor;
    }

    public void PlayScoreEffect()
    {
        if (_scoteText == null || _rectTransform == null || _canvasGroup == null)
            return;

        // A play still running is completed first, so the popup is back at rest, and its fade is
        // killed.
        _currentTween?.Kill(true);
        _canvasGroup.DOKill();

        // Сброс состояния
        _canvasGroup.alpha = 1f;
        // This is read after the kill, so it is the resting position. At y 100 with moveDistance
        // 50, the text starts at 50 and rises back to 100.
        Vector3 originalPosition = _rectTransform.anchoredPosition;
        _rectTransform.anchoredPosition = new Vector2(originalPosition.x, originalPosition.y - moveDistance);

        // Анимация движения
        _currentTween = _rectTransform.DOAnchorPosY(originalPosition.y, moveDuration)
            .SetEase(Ease.OutBack)
            .OnComplete(() =>
            {
                // После завершения движения текст исчезает
                _canvasGroup.DOFade(0f, fadeDuration);
            });
    }

    public void OnDestroy()
    {
        _currentTween?.Kill();
    }
}

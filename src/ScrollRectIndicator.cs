/*
 * Fades a left or right scroll arrow in and out based on a ScrollRect's horizontal position, and
 * nudges the scroll when the arrow is clicked. Update recomputes the alpha every frame and uses it
 * to switch the CanvasGroup's interaction and raycast blocking, so an invisible arrow cannot be
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectIndicator : MonoBehaviour {

    public enum IndicatorOrientation
    {
        None,
        Left,
        Right
    }

    public ScrollRect Scroll;
    public IndicatorOrientation Orientation;

    CanvasGroup _canvasGroup;

    /// <summary>
    /// FADE_OFFSET times ALPHA_MULTIPLER equals 1, so the fade spans the last tenth of the scroll
    /// range at each end.
    /// </summary>
    float FADE_OFFSET = 0.1f;
    float ALPHA_MULTIPLER = 10f;
    float ON_CLICK_OFFSET = 0.01f;
    float ON_CLICK_VELOCITY = 1500.0f;

    void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    void Update()
    {
        var alpha = GetAlpha();
        var isActive = alpha > Mathf.Epsilon;

        _canvasGroup.alpha = alpha;
        _canvasGroup.interactable = isActive;
        _canvasGroup.blocksRaycasts = isActive;
    }

    public void OnIndicatorClick()
    {
        if (_canvasGroup.alpha > Mathf.Epsilon)
        {
            Scroll.horizontalNormalizedPosition += GetOnClickOffset();
            Scroll.velocity = new Vector2(GetOnClickVelocity(), 0);
        }
    }

    float GetAlpha()
    {
        // Content narrower than the viewport cannot scroll, so both arrows are hidden.
        if (Scroll.content.sizeDelta.x < Scroll.viewport.sizeDelta.x)
        {
            return 0;
        }

        switch (Orientation)
        {
            case IndicatorOrientation.Left:
                // Left arrow example: position 0.05 gives 0.05 × 10 = 0.5 alpha; position 0 gives
                // 0, and 0.1 or more gives full opacity.
                return Mathf.Clamp(Scroll.horizontalNormalizedPosition, 0, FADE_OFFSET) * ALPHA_MULTIPLER;
            case IndicatorOrientation.Right:
                // Right arrow example: position 0.95 gives 1 − 0.05 × 10 = 0.5; position 0.9 or
                // less gives 1, and 1 gives 0.
                return 1 - Mathf.Clamp(Scroll.horizontalNormalizedPosition - (1 - FADE_OFFSET), 0, FADE_OFFSET) * ALPHA_MULTIPLER;
            default:
                return 0;
        }
    }

    /// <summary>
    /// The left arrow moves the position down by 0.01 and sets a positive horizontal velocity; the
    /// right arrow does the opposite.
    /// </summary>
    float GetOnClickOffset()
    {
        switch (Orientation)
        {
            case IndicatorOrientation.Left:
                return -ON_CLICK_OFFSET;
            case IndicatorOrientation.Right:
                return ON_CLICK_OFFSET;
            default:
                return 0;
        }
    }

    float GetOnClickVelocity()
    {
        switch (Orientation)
        {
            case IndicatorOrientation.Left:
                return ON_CLICK_VELOCITY;
            case IndicatorOrientation.Right:
                return -ON_CLICK_VELOCITY;
            default:
                return 0;
        }
    }
}

using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A filled bar. SetTo jumps to a fill; UpdateTo runs the fill there at fillSpeed per second and
/// then calls back. The callback always runs, also for targets of 1 and more (the shown fill stops
/// at 1) and when the bar is hidden, where it runs at once.
/// </summary>
public class ProgressBarDrawable : MonoBehaviour
{
    public Image fillImage;
    public float fillSpeed = 1f;

    private float current;
    private float target;
    private Action onComplete;

    public void SetTo(float fill01)
    {
        onComplete = null;
        current = target = fill01;
        Draw();
    }

    public void UpdateTo(float fill01, Action onComplete)
    {
        target = fill01;
        this.onComplete = onComplete;
        if (!isActiveAndEnabled)
        {
            current = target;
            Draw();
            Complete();
        }
    }

    void Update()
    {
        if (onComplete == null)
            return;

        current = Mathf.MoveTowards(current, target, fillSpeed * Time.deltaTime);
        // The bar is full at 1, so a target above it completes once the fill reaches 1.
        if (target >= 1f && current >= 1f)
            current = target;
        Draw();
        if (current == target)
            Complete();
    }

    /// <summary>
    /// The callback is cleared before it runs, since it may start the next UpdateTo.
    /// </summary>
    private void Complete()
    {
        var action = onComplete;
        onComplete = null;
        if (action != null)
            action();
    }

    private void Draw()
    {
        if (fillImage)
            fillImage.fillAmount = Mathf.Clamp01(current);
    }
}

using UnityEngine;

/// <summary>
/// Fades the object in (its CanvasGroup from 0 to 1) each time it is shown, after Delay seconds.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class UIAnimationAlpha : MonoBehaviour
{
    public float Delay;
    public float duration = 0.3f;

    CanvasGroup group;
    float timer;

    void OnEnable()
    {
        group = GetComponent<CanvasGroup>();
        if (group == null) group = gameObject.AddComponent<CanvasGroup>();
        timer = 0f;
        group.alpha = 0f;
    }

    void Update()
    {
        if (group.alpha >= 1f) return;
        timer += Time.deltaTime;
        group.alpha = Mathf.Clamp01((timer - Delay) / duration);
    }
}

using UnityEngine;

/// <summary>
/// Pulses the object's scale while enabled, to draw the eye; disabling or Reset puts the scale back.
/// </summary>
public class UIAnimationScale : MonoBehaviour
{
    public float amplitude = 0.1f;
    public float speed = 4f;

    Vector3 originalScale;
    bool hasOriginal;
    float phase;

    void Awake()
    {
        StoreOriginal();
    }

    void StoreOriginal()
    {
        if (hasOriginal) return;
        originalScale = transform.localScale;
        hasOriginal = true;
    }

    void Update()
    {
        phase += Time.deltaTime * speed;
        transform.localScale = originalScale * (1f + Mathf.Sin(phase) * amplitude);
    }

    void OnDisable()
    {
        Reset();
    }

    /// <summary>
    /// Back to the original scale, from the start of the pulse.
    /// </summary>
    public void Reset()
    {
        StoreOriginal();
        phase = 0f;
        transform.localScale = originalScale;
    }
}

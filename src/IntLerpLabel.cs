using UnityEngine.UI;

/// <summary>
/// Работает как обычный лейбл для целых чисел с интерполяцией от старого к новому значению.
/// </summary>
public class IntLerpLabel : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Кэшированное текущее значение.
    /// </summary>
    protected int currentValue;
    /// <summary>
    /// Кэшированное новое значение.
    /// </summary>
    protected int nextValue;

    /// <summary>
    /// Кэшированный компонент Text.
    /// </summary>
    protected Text text;

    protected bool isPercent;

    public float lerpSpeed = 5;

    CaharacteristicsFormat format;

    protected bool interpolation = true;

    protected virtual void Awake()
    {
        text = GetComponent<Text>();
        // The Text must start with a plain integer, or int.Parse throws.
        currentValue = int.Parse(text.text);
    }

    public virtual void SetValue(int value, bool interpolationValue = true)
    {
        isPercent = false;
        nextValue = value;
        interpolation = interpolationValue;
    }

    public virtual void SetValueFormat(int value, CaharacteristicsFormat statFormat, bool interpolationValue = true)
    {
        isPercent = false;
        nextValue = value;
        interpolation = interpolationValue;
        format = statFormat;
    }

    public virtual void SetPercentValue(int value, bool interpolationValue = true)
    {
        isPercent = true;
        nextValue = value;
        interpolation = interpolationValue;
    }

    public virtual void SetColor(UnityEngine.Color color)
    {
        if (text == null)
        {
            text = GetComponent<Text>();
        }

        if (text.color != color)
        {
            text.color = color;
        }
    }

    protected virtual void Update()
    {
        if (currentValue != nextValue && interpolation)
        {
            if (currentValue < nextValue)
            {
                // Rounding up going upward and down going downward makes each step move at
                // least one unit, so the value reaches nextValue instead of stalling on a
                // fraction.
                currentValue = (int)System.Math.Ceiling(UnityEngine.Mathf.Lerp(currentValue, nextValue, UnityEngine.Time.deltaTime * lerpSpeed));
            } else if (currentValue > nextValue)
            {
                currentValue = (int)System.Math.Floor(UnityEngine.Mathf.Lerp(currentValue, nextValue, UnityEngine.Time.deltaTime * lerpSpeed));
            }
        } else
        {
            currentValue = nextValue;
        }

        // The format persists from SetValueFormat; SetValue and SetPercentValue leave it
        // unchanged, and a value from SetPercentValue is shown as a percent.
        if (isPercent || format == CaharacteristicsFormat.percent)
        {
            text.UpdateText(currentValue + "%");
        } else if (format == CaharacteristicsFormat.seconds)
        {
            text.UpdateText(currentValue + "s");
        } else if (format == CaharacteristicsFormat.secondsD10)
        {
            // secondsD10 shows tenths: 125 becomes "12.5s". A single digit such as 5 gives ".5s";
            // a negative single digit gives "-.5s".
            string res = (currentValue).ToString();
            text.UpdateText(res.Insert(res.Length - 1, ".") + "s");
        } else
        {
            text.UpdateText(currentValue.ToString());
        }
    }
}

using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Добавление OnDisableCallback в ивент OnDisable - вызывает в скрипте UnityEvent callback.
/// </summary>
public class OnDisableCallback : MonoBehaviour
{
    public UnityEvent callback;

    public void OnDisable()
    {
        // The callback must be assigned, or invoking it throws.
        callback.Invoke();
    }
}

/// <summary>
/// Добавление OnEnableCallback в ивент OnEnable - вызывает в скрипте UnityEvent callback.
/// </summary>
public class OnEnableCallback : MonoBehaviour
{
    public UnityEvent callback;

    public void OnEnable()
    {
        // Runs on every enable, including the first activation.
        callback.Invoke();
    }
}

/*
 * Lets the Escape key click the Button on this object: Update invokes the button's onClick unless
 * a HangarTutorialViewer instance exists with BlockFlag set. If Start finds no Button, Escape does
 * nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Скрипт на кнопке, позволяющий вызвать OnClick по нажатию Esc.
/// </summary>
public class ExitButton : MonoBehaviour
{
    Button button;

    void Start()
    {
        button = GetComponent<Button>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (HangarTutorialViewer.Instance != null && HangarTutorialViewer.Instance.BlockFlag)
            {
                return;
            }
            if (button != null && button.onClick != null)
            {
                button.onClick.Invoke();
            }
        }
    }
}

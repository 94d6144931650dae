/*
 * Shows one notification as a fading panel. Draw sets alpha to zero, activates the object, and
 * stores the text, lifetime and callback. Update eases the CanvasGroup alpha toward 1 or 0
 * following IsShow, snaps at 0.95 and 0.05, and deactivates the object once it has faded out.
 * StartHide starts the fade-out and runs the callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationDrawable : MonoBehaviour
{
    public UnityEngine.UI.Text text;

    protected CanvasGroup canvasGroup;

    public float lerpSpeed = 3;

    [HideInInspector]
    public float timer;

    protected System.Action callback;

    public bool IsShow
    {
        get;
        set;
    }

    public void Draw(NotificationInfo notification)
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        canvasGroup.alpha = 0;
        gameObject.SwitchActive(true);
        timer = notification.lifeTime;
        text.text = notification.text;
        callback = notification.action;
        IsShow = true;
    }

    protected void Update()
    {
        canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, IsShow ? 1 : 0, Time.deltaTime * lerpSpeed);

        if (IsShow)
        {
            if (canvasGroup.alpha > 0.95f)
            {
                canvasGroup.alpha = 1;
            }
        } else if (canvasGroup.alpha < 0.05f)
        {
            canvasGroup.alpha = 0;
            gameObject.SwitchActive(false);
        }
    }

    public void StartHide()
    {
        IsShow = false;
        timer = 0;
        if (callback != null)
        {
            callback();
        }
    }
}

using System.Collections;
using UnityEngine;

/// <summary>
/// The hangar tutorial's pointing arrow: placed on a target in its default direction and shown
/// after a delay.
/// </summary>
public class TutorialAutoArrow : SingletonObject<TutorialAutoArrow>
{
    public GameObject TutorialArrowGO;

    /// <summary>
    /// The position and rotation are set at once, so a caller may adjust them right after; only
    /// the showing waits for the delay.
    /// </summary>
    public void ShowArrow(Transform target, float delay)
    {
        StopAllCoroutines();
        TutorialArrowGO.SetActive(false);
        TutorialArrowGO.transform.position = target.position;
        TutorialArrowGO.transform.rotation = Quaternion.identity;
        TutorialArrowGO.transform.SetAsLastSibling();
        if (delay > 0f)
        {
            StartCoroutine(ShowAfter(delay));
        }
        else
        {
            TutorialArrowGO.SetActive(true);
        }
    }

    public void HideArrow()
    {
        StopAllCoroutines();
        TutorialArrowGO.SetActive(false);
    }

    private IEnumerator ShowAfter(float delay)
    {
        yield return new WaitForSeconds(delay);
        TutorialArrowGO.SetActive(true);
    }
}

/*
 * Shows a single shared tooltip next to a target transform, fades it in, holds it, then fades it
 * out again. Show sizes the box by text length, sets the pivot from the requested alignment, moves
 * to the target and restarts TooltipShowAnimation, which chains into TooltipHideAnimation. Click
 * and Close skip straight to the fade-out. Coroutines are started and stopped by name, so those
 * method names must stay as they are.
 */
using I2.Loc;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Tooltip : SingletonObject<Tooltip>
{
	public string text;
	public float delay = 3;
	public Text lable;
	public AudioClip sound;
    
	private CanvasGroup canvasGroup;
	private ContentSizeFitter sizeFitter;

	protected override void Awake()
	{
		base.Awake();
		canvasGroup = GetComponent<CanvasGroup>();
		// The tooltip starts hidden until Show is called.
		gameObject.SwitchActive(false);
		sizeFitter = lable.transform.GetComponent<ContentSizeFitter>();
	}

	public void OnDisable ()
	{
		gameObject.SetActive (false);	
	}

	public void Show(int timedelay,string settext,Transform target, TooltipStarter.Align align, bool localized = true)
	{

		this.delay = timedelay;
		this.text = settext;

		// Shown texts longer than 100 characters get the wide layout, 560 px for the label inside
		// 600 px; otherwise 260 inside 300.
		if ((localized ? ScriptLocalization.Get(text) : text).Length > 100) {
			lable.rectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, 560);
			((RectTransform)transform).SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, 600);
		} else {
			lable.rectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, 260);
			((RectTransform)transform).SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, 300);
		}

		// Pivots just outside 0..1 put the box on the chosen side of the target with a small gap;
		// top_right uses (-0.05, -0.05), so the box extends up and to the right.
		switch (align) {

		case TooltipStarter.Align.top_right:
			((RectTransform)transform).pivot = new Vector2 (-0.05f, -0.05f);
			break;
		case TooltipStarter.Align.top_left:
			((RectTransform)transform).pivot = new Vector2 (1.05f, -0.05f);
			break;
		case TooltipStarter.Align.bottom_left:
			((RectTransform)transform).pivot = new Vector2 (1.05f, 1.05f);
			break;
		case TooltipStarter.Align.bottom_right:
			((RectTransform)transform).pivot = new Vector2 (-0.05f, 1.05f);
			break;
		default:
			break;
		}

		transform.position = target.position;

		if(lable)
        {
            if (localized)
            {
                lable.text = ScriptLocalization.Get(text);
            }
            else
            {
                lable.text = settext;
            }
            
        }

		gameObject.SetActive (true);
		gameObject.SetActive (false);
		gameObject.SetActive (true);


		StopCoroutine("TooltipShowAnimation");
		// The hold time is at least a tenth of a second per character: a 45-character text with
		// delay 3 holds for 4.5 s.
		StartCoroutine("TooltipShowAnimation",Mathf.Max (delay, lable.text.Length / 10f));
	}

	public void Click ()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        
		StopCoroutine("TooltipShowAnimation");
		StopCoroutine("TooltipHideAnimation");
		StartCoroutine("TooltipHideAnimation");
	}

	IEnumerator TooltipShowAnimation(float time)
    {
		canvasGroup.alpha = 0;

		// The size fitter is switched off and on over two frames, making it refit the label to the
		// new text before the fade starts.
		yield return new WaitForEndOfFrame();
		sizeFitter.enabled = false;
		yield return new WaitForEndOfFrame();
		sizeFitter.enabled = true;

		while (canvasGroup.alpha < 1)
		{
			// Alpha moves by 5 per unscaled second, so the fade takes 0.2 s and still runs while
			// the time scale is zero.
			canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 1, 5 * Time.unscaledDeltaTime);
			yield return null;
		}

		if (sound)
			SingletonObject<SoundManager>.Instance.PlayOneSound(sound);
		
		yield return new WaitForSecondsRealtime(time);
		StartCoroutine("TooltipHideAnimation");
	}

	IEnumerator TooltipHideAnimation()
    {
		while (canvasGroup.alpha > 0)
		{
			canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 0, 5 * Time.unscaledDeltaTime);
			yield return null;
		}

		gameObject.SetActive(false);
	}

	public void Close ()
    {
		Click ();
	}
}

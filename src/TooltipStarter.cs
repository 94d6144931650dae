/*
 * Passes its own text, delay, alignment, sound and localization flag to the shared tooltip; it is
 * shown either by calling Show or, when ShowOnClick is set, on a pointer click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TooltipStarter : MonoBehaviour, IPointerClickHandler {


	public enum Align
	{
		top_right,
		top_left,
		bottom_left,
		bottom_right
	}

    
    public string text;
	public int delay;
	public bool ShowOnClick;
    public Align align = Align.top_right;
    public AudioClip sound;
    public bool isLocalized = true;

    public void Show()
	{
		SingletonObject<Tooltip>.Instance.sound = sound;
        SingletonObject<Tooltip>.Instance.Show (delay, text, transform, align, isLocalized);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (ShowOnClick)
			Show();
	}
}

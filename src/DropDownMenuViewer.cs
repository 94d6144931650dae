/*
 * Animated drop-down menu. OpenOrClose only flips isOpen; on opening it also activates the menu
 * and brings it to the front. Update then eases the CanvasGroup alpha, and optionally the panel's
 * vertical position, toward the open or closed state each frame. The rest position is captured in
 * Awake, so the panel's layout must be final by then.
 */
using UnityEngine;

public class DropDownMenuViewer : MonoBehaviour
{
	[Header("Gameobject settings")]
	public GameObject menuObject;
	public GameObject topPanelObject;
	public CanvasGroup menuCanvas;
	public RectTransform panelTransform;

	public bool closeLerpMove = false;
	protected Vector2 startPos;
	public bool isOpen = false;
	
	[Header("Parameters")]
	public float alphaSpeed = 10f;
	public float panelSpeed = 15f;
	public bool openLerpMove = true;

	protected virtual void Awake()
	{
		menuCanvas.UpdateAlpha(0);
		startPos = panelTransform.anchoredPosition;
	}

	public virtual void OpenOrClose()
	{
		if (isOpen == false)
		{
			menuObject.transform.SetAsLastSibling();
			menuObject.SwitchActive(true);
			if (topPanelObject != null)
				topPanelObject.transform.SetAsLastSibling();

			if (openLerpMove == true)
				panelTransform.anchoredPosition = new Vector2(startPos.x, startPos.y + panelTransform.rect.height);;	

			isOpen = true;
		}
		else
		{
			isOpen = false;
		}
	}

	public virtual void Close()
	{
		if (isOpen == true)
			OpenOrClose();
	}

	protected virtual void Update()
	{
		if (isOpen == true)
		{
			if (panelTransform.anchoredPosition.y != startPos.y || menuCanvas.alpha != 1)
			{			
				// Each frame covers a fraction deltaTime*speed of the remaining gap. At 60 fps
				// with alphaSpeed 10 that fraction is about 0.17, so alpha goes from 0 to about
				// 0.17 on the first frame.
				menuCanvas.UpdateAlpha(Mathf.Lerp(menuCanvas.alpha, 1, Time.deltaTime * alphaSpeed));
				
				if (openLerpMove == true)
					panelTransform.anchoredPosition = new Vector2(startPos.x, Mathf.Lerp(panelTransform.anchoredPosition.y, startPos.y, Time.deltaTime * panelSpeed));	
			}
		}
		else
		{
			if (menuObject.activeSelf)
			{
				menuCanvas.UpdateAlpha(Mathf.Lerp(menuCanvas.alpha, 0, Time.deltaTime * alphaSpeed));

				if (closeLerpMove == true)
					panelTransform.anchoredPosition = new Vector2(startPos.x, Mathf.Lerp(panelTransform.anchoredPosition.y, startPos.y + panelTransform.rect.height, Time.deltaTime * panelSpeed));

				// Lerp only approaches zero and never reaches it, so the menu is deactivated once
				// alpha drops to 0.05.
				if (menuCanvas.alpha <= 0.05f)
					menuObject.SwitchActive(false);
			}
		}
		
		if (isOpen && Input.GetKeyDown(KeyCode.Escape))
			OpenOrClose();
	}
}

/*
 * Holds references to the oxygen bar and its fill image.
 */
using UnityEngine;
using UnityEngine.UI;


public class SpecialUIElementsManager : SingletonObject<SpecialUIElementsManager>
{
	public	GameObject	OxygenBar;
	public	Image		OxygenBarFill;
}

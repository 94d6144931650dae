/*
 * Exposes OpenWindow and GoMain(false) from MainMenuWindowsBase as public methods.
 */
using UnityEngine;

public class MainMenuWindowsExample : MainMenuWindowsBase
{
	public void OpenWindow(string name)
	{
		base.OpenWindow (name);
	}

	public void GoMain()
	{
		base.GoMain (false);
	}
}

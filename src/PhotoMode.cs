/*
 * Shows a photo screen for a ship and turns it into a shared screenshot. OpenPhotoMode opens the
 * window and fills the player rank, name and ship labels. OnClickScreenshot hides the listed UI
 * objects. A coroutine then waits for the end of the frame, reads the screen into a texture,
 * writes it as a PNG under the persistent data path and passes the file to NativeShare. Objects in
 * HideElementsList are shown again after sharing or after a save error, while those in
 * OneWayHideElementsList stay hidden. Close runs a one-shot callback and returns to the main menu.
 */
using I2.Loc;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class PhotoMode : SingletonObject<PhotoMode>
{
    [Header("Player info")]
    public Image rankIcon;
    public Text playerNameText;
    public Text playerRankText;

    [Header("Ship info")]
    public Text shipNameText;
    public Text shipClassText;

    [Space(10)]
    public List<GameObject> HideElementsList;
    public List<GameObject> OneWayHideElementsList;
    public Text hastagText;
    public GameObject eliteMessage;
    public string hashTag = string.Empty;
    public string urlText = "http://studio.example/go/warships";
    public string descText = "gamePromo";
    private const string ScreenshotName = "screenshot.png";
    private Action OnCloseEvent;

    public virtual void OpenPhotoMode(ShipInventoryItem ship, bool showEliteMessage = false)
    {
        SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("PhotoMode");
        hastagText.UpdateText(hashTag);
        rankIcon.sprite = SingletonObject<CurrencyManager>.Instance.GetRankInfo().icon;
        playerNameText.UpdateText(SingletonObject<PlayerInfo>.Instance.PlayerName);
        playerRankText.UpdateText(SingletonObject<CurrencyManager>.Instance.GetRankInfo().RankName);

        shipNameText.UpdateText(ship.DisplayName.ToUpper());
        shipClassText.text = SingletonObject<InventoryManager>.Instance.GetClassLocalName(ship.classType);

        eliteMessage.SwitchActive(showEliteMessage);
        // Only one of the elite message and the hashtag is shown.
        hastagText.gameObject.SwitchActive(!showEliteMessage);
    }

    public virtual void OpenCurrentPhotoMode()
    {
        OpenPhotoMode(PreviewPlayer.GetCurrentShip());
    }

    public virtual void OpenCurrentPhotoModeElite()
    {
        OpenPhotoMode(PreviewPlayer.GetCurrentShip(), true);
    }

    public void OnClickScreenshot()
    {
        foreach (GameObject go in HideElementsList)
        {
            go.gameObject.SetActive(false);
        }

        foreach (GameObject go in OneWayHideElementsList)
        {
            go.gameObject.SetActive(false);
        }
        Screenshot();
    }

    private float width
    {
        get { return UnityEngine.Screen.width; }
    }

    private float height
    {
        get { return UnityEngine.Screen.height; }
    }


    private void Screenshot()
    {
        StartCoroutine(GetScreenshot());
    }

    private IEnumerator GetScreenshot()
    {
        // Pixels are read after the frame has rendered, so the elements hidden by
        // OnClickScreenshot are already absent from the captured image.
        yield return new WaitForEndOfFrame();

        var screenshot = new Texture2D((int)width, (int)height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
        screenshot.Apply();

        Save_Screenshot(screenshot);
        // The texture is only needed until the PNG bytes are written, so it is destroyed right
        // after saving.
        Destroy(screenshot);
    }

    private void Save_Screenshot(Texture2D screenshot)
    {
        var screenShotPath = Application.persistentDataPath + "/" + ScreenshotName;

        try
        {
            // Deleting first means each capture replaces the single screenshot.png file.
            if (File.Exists(screenShotPath))
            {
                File.Delete(screenShotPath);
            }

            File.WriteAllBytes(screenShotPath, screenshot.EncodeToPNG());

            Debug.Log("Screenshot saved to " + screenShotPath);

            StartCoroutine(DelayedShare_Image(screenShotPath));
        }
        catch (Exception err)
        {
            Debug.LogException(err);
            foreach (GameObject go in HideElementsList)
                go.gameObject.SetActive(true);
        }
    }

    private IEnumerator DelayedShare_Image(string screenShotPath)
    {
        // Polls every 0.1 s until the file exists before sharing it.
        while (File.Exists(screenShotPath) == false)
        {
            yield return new WaitForSeconds(.1f);
        }

        try
        {
            NativeShare.Instance.Share(SingletonDontDestroy<Constants>.Instance.gameName + ": " + ScriptLocalization.Get(descText), screenShotPath, urlText);
        }
        finally
        {
            // The finally block restores the hidden elements even if Share throws.
            foreach (GameObject go in HideElementsList)
                go.gameObject.SetActive(true);
        }
    }

    public void SetOnCloseEvent(Action action)
    {
        OnCloseEvent = action;
    }

    public void Close() 
    {
        if (OnCloseEvent != null)
        {
            OnCloseEvent();
            // The callback is cleared after one call, so an action set with SetOnCloseEvent runs
            // at most once.
            OnCloseEvent = null;
        }
        SingletonObject<MainMenuWindowsBase>.Instance.GoMain();
    }
}

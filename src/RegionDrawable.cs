/*
 * Shows one cloud region with its ping colour and a mark when it is the connected region, and
 * switches to that region when it is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using CodeStage.AntiCheat.ObscuredTypes;

public class RegionDrawable : MonoBehaviour
{
    [Header("Color settings")]
    public Color lowPingColor;
    public Color mediumPingColor;
    public Color badPingColor;

    [Space(10)]
    
    public Image regionImage;
    public Text regionText;
    public Image selectImage;

    public CloudRegionCode CurrentRegion { get; private set; }

    public virtual void Draw(CloudRegionCode code, float ping)
    {
        CurrentRegion = code;

        // Pings up to 100 ms get the low colour, pings up to 150 ms the medium colour, and higher
        // pings the bad colour. For example, 120 ms gives the medium colour.
        if (ping <= 100f)
            regionImage.color = lowPingColor;
        else if (ping <= 150f)
            regionImage.color = mediumPingColor;
        else
            regionImage.color = badPingColor;

        // The region name comes from the localization key "common/" plus the lower-case region
        // code. The ping is truncated to whole milliseconds.
        regionText.UpdateText(string.Format("{0} {1} ms.", ScriptLocalization.Get("common/" + code.ToString().ToLower()).ToUpper(), (int)ping));

        selectImage.gameObject.SwitchActive(PhotonNetwork.networkingPeer.CloudRegion == code);
    }

    public virtual void SelectRegion()
    {
        // Selecting the region already connected does nothing. Any other choice is saved as the
        // preference, Photon is disconnected and the preloader scene is loaded.
        if (PhotonNetwork.networkingPeer.CloudRegion != CurrentRegion)
        {
            SingletonDontDestroy<Constants>.Instance.PreferenceRegion = (int)CurrentRegion;
            PhotonNetwork.Disconnect();
            SingletonObject<Bralavik.SceneManager>.Instance.LoadPreloader(true);
        }
    }
}

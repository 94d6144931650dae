/*
 * Builds one RegionDrawable row per available region and keeps their pings current while the main
 * menu scene is loaded. Start creates the rows with ping 0 and shows the connected region's code.
 * If no preference is stored yet, it also saves the connected region as the preference.
 * UpdatePings requests a ping dictionary right away and then every updateSecondInterval seconds,
 * and UpdateDrawables redraws the rows from each result. The open button is enabled only after a
 * result covering every region arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RegionSwitcherViewer : MonoBehaviour
{
    public Button regionSelectOpen;
    public DropDownMenuViewer dropRegionMenu;
    public GameObject regionPrefab;
    public Transform regionPanel;
    public Text regionCodeText;
    public float updateSecondInterval = 5;

    private List<RegionDrawable> regionDrawables;

    void Start()
    {
        regionDrawables = new List<RegionDrawable>();
        // The selector stays disabled until UpdateDrawables receives a ping for every region.
        regionSelectOpen.interactable = false;
        for (int i = 0; i < SingletonDontDestroy<Constants>.Instance.availableRegions.Length; i++)
        {
            GameObject reg = Instantiate(regionPrefab, regionPanel);
            reg.gameObject.SetActive(true);
            reg.transform.localScale = new Vector3(1f, 1f, 1f);
            var drawable = reg.GetComponent<RegionDrawable>();
            drawable.Draw(SingletonDontDestroy<Constants>.Instance.availableRegions[i], 0);
            regionDrawables.Add(drawable);

            if (PhotonNetwork.networkingPeer.CloudRegion == SingletonDontDestroy<Constants>.Instance.availableRegions[i])
            {
                regionCodeText.text = SingletonDontDestroy<Constants>.Instance.availableRegions[i].ToString().ToUpper();
            }
        }
        
       // -1 means no preference stored yet, so the region currently connected (once there is one)
       // is saved as the preference.
       if(SingletonDontDestroy<Constants>.Instance.PreferenceRegion == -1 && PhotonNetwork.networkingPeer.CloudRegion != CloudRegionCode.none)
        {
            SingletonDontDestroy<Constants>.Instance.PreferenceRegion = (int)PhotonNetwork.networkingPeer.CloudRegion;
        }
        StartCoroutine(UpdatePings());
    }

    private void UpdateDrawables(Dictionary<CloudRegionCode, float> dict)
    {
        // A null or partial result disables the selector instead of redrawing the rows.
        if (dict != null && dict.Count == SingletonDontDestroy<Constants>.Instance.availableRegions.Length)
        {
            // Results are sorted by descending ping before the rows are redrawn in that order, so
            // a row can show a different region after each update. With pings 40, 200 and 90, the
            // rows show 200, 90 and 40.
            dict = dict.OrderByDescending(r => r.Value).ToDictionary(pair => pair.Key, pair => pair.Value);
            int i = 0;
            foreach (var pair in dict)
            {
                regionDrawables[i].Draw(pair.Key, pair.Value);
            i++;
            if(PhotonNetwork.networkingPeer.CloudRegion == pair.Key)
                {
                        regionCodeText.text = pair.Key.ToString().ToUpper();
                }
            }
            
            regionSelectOpen.interactable = true;
        }
        else
            regionSelectOpen.interactable = false;
    }

    private IEnumerator UpdatePings()
    {
        // The first request is sent before the loop condition is checked, so at least one update
        // happens even outside the main menu scene.
        PhotonExtensions.GetPingDict(this, SingletonDontDestroy<Constants>.Instance.availableRegions, UpdateDrawables);
        yield return new WaitForSeconds(updateSecondInterval);

        // The loop ends once another scene is loaded, which stops further ping requests.
        while (Application.loadedLevelName == SingletonObject<Bralavik.SceneManager>.Instance.mainMenuSceneName)
        {
            PhotonExtensions.GetPingDict(this, SingletonDontDestroy<Constants>.Instance.availableRegions, UpdateDrawables);
            yield return new WaitForSeconds(updateSecondInterval);
        }
    }
}

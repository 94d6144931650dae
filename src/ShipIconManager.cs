/*
 * Keeps one team-panel icon per player and runs the match clock. AddIcon replaces any earlier icon
 * of the same owner, puts it under the own or enemy team panel and tints it. Update counts up only
 * while the game has begun and is neither ended nor a tutorial. The display shows the time left
 * out of 600 seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShipIconManager : MonoBehaviour {

    public float Timer { get; private set; }

    private class ShipIcon
    {
        public ShipIcon(BaseNetworkPlayer _owner, GameObject _IconGO, Image _image)
        {
            owner = _owner;
            IconGO = _IconGO;
            image = _image;
        }
        public BaseNetworkPlayer owner;
        public GameObject IconGO;
        public Image image;
    }

    public Color AliesColor;
    public Color EnemyColor;
    public Transform MyTeamPanel;
    public Transform EnemyTeamPanel;
    public GameObject IconPref;
    public Text TimeText;
    public static ShipIconManager Instance;

    /// <summary>
    /// Holds at most one entry per owner, since AddIcon removes the old one first.
    /// </summary>
    List<ShipIcon> IconList;

    public bool EloHasSub;

    private void Awake()
    {
        Instance = this;
        IconList = new List<ShipIcon>();
    }

    private void Start()
    {
        TimeText.text = TimeFormater(0);
		
		PhotonReconnector.Instance.OnDisconnectCleanup += () =>
		{
			// Walks backward so that removing entries skips none.
			for (int i = IconList.Count-1; i >= 0; i--)
			{
				Destroy(IconList[i].IconGO);
				IconList.Remove(IconList[i]);
			}
 				
		};
    }

    private void Update()
    {
        if (NetworkObjectManager.instance.GameHasBegun && !EndMatch.instance.isEndMatch && !EndMatch.instance.isTutorial)
        {
            Timer += Time.deltaTime;

            // Past 60 s, 5 is taken from Elo_v2 a single time, and EloHasSub blocks any repeat.
            if (Timer > 60 && !EloHasSub)
            {

                SingletonObject<PlayerInfo>.Instance.Elo_v2 -= 5;
                EloHasSub = true;
            }

            // Timer is held at 600, so on the master client EndGameByTime runs on every frame
            // while the conditions above still hold.
            if (Timer >= 600)
            {
                if (PhotonNetwork.isMasterClient)
                {

                    CheckPointManager.instance.EndGameByTime();
                
                }

                Timer = 600;


            }

            TimeText.text = TimeFormater(600 - Timer);
        }
    }

    public void AddIcon(BaseNetworkPlayer owner, TeamEnum team, ShipClassEnum shipClass)
    {
        RemoveIcon(owner);
        bool isMyTeam = !SingletonObject<NetworkManager>.Instance.LocalPlayer.isEnemy(team);
        Transform parent = isMyTeam ? MyTeamPanel : EnemyTeamPanel;
        GameObject newIcon = Instantiate(IconPref, parent);
        Image image = newIcon.GetComponent<Image>();
        image.sprite = SingletonObject<InventoryManager>.Instance.GetClassIcon(shipClass, false, false);
        image.color = isMyTeam ? AliesColor : EnemyColor;
        // Enemy icons are mirrored horizontally with an x scale of -1.
        newIcon.transform.localScale = new Vector3(isMyTeam ? 1 : -1, 1, 1);
        IconList.Add(new ShipIcon(owner, newIcon, image));
    }
    public bool RemoveIcon(BaseNetworkPlayer owner)
    {
        // Returning right after Remove keeps the foreach from going on over the changed list.
        foreach (var Icon in IconList)
        {
            if (Icon.owner == owner)
            {
                Destroy(Icon.IconGO);
                IconList.Remove(Icon);
                return true;
            }
        }
        return false;
    }

    string TimeFormater(float timer)
    {
        // Example: 125.4 gives 2 minutes and 5 seconds, shown as 2:05.
        int minutes = Mathf.FloorToInt(timer / 60F);
        int seconds = Mathf.FloorToInt(timer - minutes * 60);
        return string.Format("{0:0}:{1:00}", minutes, seconds);
    }
}

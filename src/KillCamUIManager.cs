/*
 * Drives the kill-camera panel shown after the local player dies and keeps a per-enemy tally of
 * mutual kills. Two listeners registered in Start feed the tally: a death fills the panel with the
 * killer, the killer's ship and both counts and restarts the cooldown, while a kill only updates
 * counts. Update counts the cooldown down on screen and then enables the button. ToMap either
 * returns to the map or, once no respawn remains, switches to observer mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;


public class KillCamUIManager : MonoBehaviour {
	public GameObject killerPanel;
	public Text killerName;
	public Image shipIcon;
	public Text shipName;
	public Text countYou;
	public Text countFoe;
	public Button toMapButton;
	public Text timer;

	/// <summary>
	/// Seconds since the last death, with -1 meaning the cooldown has finished. It starts at 0, so
	/// a cooldown also runs from scene start.
	/// </summary>
	private float timePass;

    private List<KillHistory> history = new List<KillHistory>();

	public static KillCamUIManager Instance {get; private set;}

    private void Awake() {
		// The static instance is set in Awake; the most recently awakened component wins.
		Instance = this;
	}

	protected virtual void Start () {

		SingletonObject<GameEventManager>.Instance.AddListener(GameEventTypeEnum.LocalPlayerDie, (par) => {

			// Deaths after the match ends change neither the tally nor the timer.
			if (EndMatch.instance.isEndMatch) {
				return;
			}

			var pars = (SignalDieParams)par;

			// The panel is hidden on suicide, but the timer below still restarts.
			killerPanel.SwitchActive(!pars.suicide);

			if (!pars.suicide) {
                // A killer seen for the first time gets an entry with killMe 1 and die 0.
                var item = this.history.FirstOrDefault(x => x.enemyId == pars.killerId);
                if (item == null) {
                    item = new KillHistory() {
                        enemyId = pars.killerId,
                        enemyName = pars.killerName,
                        killMe = 1,
                        die = 0
                    };
                    this.history.Add(item);
                } else {
                    item.killMe += 1;
                }

				this.killerName.text = pars.killerName;

                var enemyShip = SingletonObject<InventoryManager>.Instance.GetItem(pars.enemyShipId);
                if (enemyShip == null)
                    Debug.LogError("Can't find ship '" + pars.enemyShipId + "'");
                else {

                    this.shipName.text = enemyShip.DisplayName;
                    this.shipIcon.sprite = enemyShip.Icon;
                }

                // countYou shows how often the local player killed this enemy; countFoe shows how
                // often the enemy killed the local player.
                this.countYou.text = item.die.ToString();
                this.countFoe.text = item.killMe.ToString();
            }
			
			timePass = 0;

			toMapButton.interactable = false;
		});

        SingletonObject<GameEventManager>.Instance.AddListener(GameEventTypeEnum.LocalPlayerKill, (par) => {

			var pars = (SignalKillParams)par;

            // Victims are matched by id, and a new entry starts with die 1.
            var item = this.history.FirstOrDefault(x => x.enemyId == pars.victimId);
            if (item == null) {
                item = new KillHistory() {
                    enemyId = pars.victimId,
                    enemyName = pars.victimName,
                    killMe = 0,
                    die = 1
                };
                this.history.Add(item);
            } else {
                item.die += 1;
            }
		});
    }

    public bool CanRespawn() {
        var lifeCount = SingletonObject<NetworkManager>.Instance.LocalPlayer.Deaths;
        var shipCount = SingletonObject<ShipSlotManager>.Instance.GetShipCount();
        // One ship allows two lives. With 1 ship, 1 death returns true and 2 deaths returns false;
        // with 3 ships, 2 deaths is true and 3 is false.
        return lifeCount < shipCount || (shipCount == 1 && lifeCount < 2);
    }

    public void ToMap () {
		var player = SingletonObject<NetworkManager>.Instance.LocalPlayer;
		var ba = player.GetComponent<BoatAvatar>();
		ba.Leave();

		if (CanRespawn()) {
			SingletonObject<HudManager>.Instance.SwitchToMap();
		} else {
			// Observer setup happens on the first press only; later presses just move to the next
			// player.
			if (!ObserverMode.Instance.StartObserve) {
				Debug.Log("!!!  START OBSERVE  !!!");
				// Players without premium see a localized notice for seven seconds.
				if (!SingletonObject<CurrencyManager>.Instance.PremiumIsActive) {
					SingletonObject<StartMatchController>.Instance.InfoText.text = I2.Loc.ScriptLocalization.Get("USE_VIP_TO_ACCESS").ToUpper();
					SingletonObject<StartMatchController>.Instance.InfoText.enabled = true;
					StartCoroutine(SingletonObject<StartMatchController>.Instance.WaitAndHideInfoText(7.0f));
				}

				ObserverMode.Instance.StartObserve = true;
				SingletonObject<HudManager>.Instance.SwitchHudMode (BattleHudTypeEnum.Observer);
				toMapButton.GetComponentInChildren<Text>().text = I2.Loc.ScriptLocalization.Get("common/NEXT").ToUpper();
			}
			ObserverMode.Instance.NextPlayer();
		}
	}

	private void Update () {

		// Once the elapsed time passes the cooldown, this block runs a single time and then sets
		// the -1 sentinel.
		if (timePass > SingletonDontDestroy<Constants>.Instance.killCamCooldown && timePass != -1f) {
			
			if (!CanRespawn()) {
				toMapButton.GetComponentInChildren<Text>(true).text = I2.Loc.ScriptLocalization.Get("common/OBSERVE").ToUpper();
			}

			toMapButton.interactable = true;
			timer.text = string.Empty;
			timePass = -1f;
		} else {
			if (timePass != -1f) {
				timePass = timePass + Time.deltaTime;
				// The value truncates: with a 5 s cooldown and 2.3 s elapsed, the timer shows 2.
				timer.text = ((int)(SingletonDontDestroy<Constants>.Instance.killCamCooldown - timePass)).ToString();
			}
		}
	}

    private class KillHistory {

        public int enemyId;
        public string enemyName;
        public int killMe;
        public int die;
    }
}

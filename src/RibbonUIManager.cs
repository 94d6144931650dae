/*
 * Shows up to five reward ribbons for the local player's hits, kills and capture assists.
 * Listeners in Start map each event to a reward type from RewardManager. Add either increments the
 * ribbon already shown for that type or clones the hidden template into the first empty slot.
 * Update destroys ribbons older than liveTimeSeconds and frees their slots.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class RibbonUIManager : SingletonObject<RibbonUIManager> {
	
	public GameObject ribbonDecalsParent;
	public int liveTimeSeconds = 5;
	protected RibbonDecal[] ribbonDecals;
	protected RibbonDecal baseDecal;

	protected override void Awake()
	{
		base.Awake();
		// Five slots; when all are taken, a new reward type is dropped.
		ribbonDecals = new RibbonDecal[5];
		// The template stays hidden and serves only as the clone source.
		baseDecal = ribbonDecalsParent.GetComponentInChildren<RibbonDecal>(true);
		baseDecal.gameObject.SwitchActive(false);
	}

	protected virtual void Start () {
		
		SingletonObject<GameEventManager>.Instance.AddListener (GameEventTypeEnum.LocalPlayerHit, (par) => {
			var pars = (SignalHitParams)par;
			var type = pars.weaponType;


			// Hits on non-enemies give no ribbon.
			if (!pars.isEnemy) {
				return;
			}

			var reward = (RewardManager.RewardType) null;

			// Only main cannon hits distinguish critical from normal.
			if (type == EquipmentTypes.MainCannon) {
				if (pars.isCritical) {
					reward = SingletonDontDestroy<RewardManager>.Instance.GetRewardType(RewardManager.RewardTypeEnum.HitCrit);
				} else {
					reward = SingletonDontDestroy<RewardManager>.Instance.GetRewardType(RewardManager.RewardTypeEnum.HitMain);
				}
			}

			if (type == EquipmentTypes.Torpedo) {
				reward = SingletonDontDestroy<RewardManager>.Instance.GetRewardType(RewardManager.RewardTypeEnum.HitTorpedo);
			}

			if (type == EquipmentTypes.SubCannons) {
				reward = SingletonDontDestroy<RewardManager>.Instance.GetRewardType(RewardManager.RewardTypeEnum.HitSub);
			}

			// Other weapon types leave the reward null, and types with showInMedals false are also
			// skipped.
			if (reward != null && reward.showInMedals) {
				Add(reward, 1);
			}
			
		});

		SingletonObject<GameEventManager>.Instance.AddListener (GameEventTypeEnum.LocalPlayerKill, (par) => {

			var reward = (RewardManager.RewardType) null;
			var pars = (SignalKillParams)par;

			// A revenge kill shows the revenge ribbon instead of the ordinary kill ribbon.
			if (pars.isRevenge) {
				reward = SingletonDontDestroy<RewardManager>.Instance.GetRewardType(RewardManager.RewardTypeEnum.Revange);
			} else {
				reward = SingletonDontDestroy<RewardManager>.Instance.GetRewardType(RewardManager.RewardTypeEnum.Kill);
			}

            if (reward != null && reward.showInMedals) {
                    Add(reward, 1);
                }
            
		});

		SingletonObject<GameEventManager>.Instance.AddListener (GameEventTypeEnum.LocalPlayerCapture, (par) => {

			var reward = (RewardManager.RewardType)null;
			var pars = (SignalCaptureParams)par;

				reward = SingletonDontDestroy<RewardManager>.Instance.GetRewardType(RewardManager.RewardTypeEnum.CaptureAssist);

				if (reward != null && reward.showInMedals) {
					Add(reward, 1);
				}

		});
	}

    private void Add(RewardManager.RewardType ribbon, int counter) {
        // Ribbons stack by reward type: three main cannon hits within the lifetime show one ribbon
        // reading "x 3".
        var existDecal = ribbonDecals.FirstOrDefault(x=> x != null && x.reward.type == ribbon.type);
        if (existDecal != null) {
            existDecal.AddCounter(counter);
        } else {
            // The first free slot is reused, so freed slots refill from the front.
            for (int i = 0; i < ribbonDecals.Length; i++) {
                if (ribbonDecals[i] == null) { 
                    ribbonDecals[i] = Instantiate(baseDecal, ribbonDecalsParent.transform);
                    ribbonDecals[i].gameObject.SwitchActive(true);
                    ribbonDecals[i].Create(ribbon, 1);
                    break;
                }
            }
        }
    }

	private void Update () {
		for (int i = 0; i < ribbonDecals.Length; i++) {
			if (ribbonDecals[i] != null){
				// Age counts from the last refresh, because AddCounter resets CreatedTime.
				if (Time.time - ribbonDecals [i].CreatedTime >= liveTimeSeconds) {
					Destroy (ribbonDecals [i].gameObject);
					ribbonDecals[i] = null;
				}
			}
		}
	}
}

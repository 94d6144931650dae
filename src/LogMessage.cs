/*
 * Fills one log entry with the event icon, the player names and ally or enemy colors. It also
 * stamps CreatedTime, which LogManager reads to expire the entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogMessage : MonoBehaviour
{
    public Text player1Text;
    public Text player2Text;

    public Image icon;

    public float CreatedTime { get; protected set; }

    public virtual void Draw(LogMessageTypeEnum type, BaseNetworkPlayer player1, BaseNetworkPlayer player2 = null)
    {

		// A non-empty cached name takes precedence over the player's own PlayerName; a missing
		// player gives an empty string.
		string player1Name = player1 == null ? string.Empty : (string.IsNullOrEmpty(player1.GetPlayerCashedInfo().PlayerName) ? player1.PlayerName : player1.GetPlayerCashedInfo().PlayerName);
		string player2Name = player2 == null ? string.Empty : (string.IsNullOrEmpty(player2.GetPlayerCashedInfo().PlayerName) ? player2.PlayerName : player2.GetPlayerCashedInfo().PlayerName);
        CreatedTime = Time.time;

		// Settings come from the first matching entry in LogManager's icons.
		var typeIcon = LogManager.Instance.GetTypeDesc(type);
		icon.sprite = typeIcon.icon;

        // With one player, the left text shows an optional localized comment keyed as LOG_ plus
        // the type name, and the player's name goes in the right text.
        if (player2 == null)
        {
			if (typeIcon.withComment)
			{
				player1Text.color = Color.white;
				player1Text.gameObject.SwitchActive(true);
                player1Text.UpdateText(I2.Loc.ScriptLocalization.Get("LOG_"+type));
	        }
			else
			{
				player1Text.gameObject.SwitchActive(false);
			}

            if (player1 != null)
            {
                player2Text.UpdateText(player1Name);
                player2Text.color = player1.isEnemy(NetworkManager.Instance.LocalPlayer.Team) == true ?
                                                                           HudManager.Instance.enemyColor :
                                                                           HudManager.Instance.alliesColor;
            }
        }
        else
        {
            // With two players, the names fill the left and right texts in argument order, each
            // colored by whether that player is an enemy of the local player's team.
            player1Text.gameObject.SwitchActive(true);
            player1Text.UpdateText(player1Name);
            player2Text.UpdateText(player2Name);
            player1Text.color = player1.isEnemy(NetworkManager.Instance.LocalPlayer.Team) == true ?
                                                                           HudManager.Instance.enemyColor :
                                                                           HudManager.Instance.alliesColor;
            player2Text.color = player2.isEnemy(NetworkManager.Instance.LocalPlayer.Team) == true ?
                                                                           HudManager.Instance.enemyColor :
                                                                           HudManager.Instance.alliesColor;
        }
    }
}

/*
 * Places icons on a strategic map view: a player's ship, a respawn point, or a default player
 * marker on a spawn point. Each method projects a world position through the main camera's
 * viewport into pixel coordinates and moves this transform there. Player and spawn-point markers
 * are also rotated to match the object's heading.
 */
using UnityEngine;
using UnityEngine.UI;

public class StrategicDecal : MonoBehaviour
{
    public UnityEngine.UI.Image icon;
    public virtual void DrawPlayer(BaseNetworkPlayer player, Color color)
    {
        // Turned off so the icon does not catch UI raycasts.
        if (icon.raycastTarget)
            icon.raycastTarget = false;

        if (player == null)
        {
            Debug.LogWarning("player == null");
            return;
        }

        if (player.CurrentShip == null)
        {
            Debug.LogWarning("player.CurrentShip == null");
            return;
        }

        // The icon sprite is chosen by ship class from the HUD's cache.
        icon.UpdateSprite(SingletonObject<HudManager>.Instance.CachedShipTypeIcons[player.CurrentShip.classType]);
        icon.SetNativeSize();
        icon.color = color;

		if (player.photonView != null)
		{
			gameObject.name = player.photonView.owner.name;
		}

        var worldPos = player.transform.position;
        var viewportPos = Camera.main.WorldToViewportPoint(worldPos);
        Vector2 screenPos = new Vector2(viewportPos.x * Screen.width, Screen.height * viewportPos.y);

        transform.position = screenPos;
        // Screen rotation is 90 minus the yaw: yaw 0 points the icon at 90 degrees, and yaw 90
        // gives 0.
        transform.rotation = Quaternion.Euler(0, 0, (-player.transform.rotation.eulerAngles.y + 90));
    }

    public virtual void DrawRespawnPoint(Sprite image, Vector3 position)
    {
		// The icon is resized to its native size only when UpdateSprite returns true.
		if (icon.UpdateSprite(image))
        {
            icon.SetNativeSize();
        }

        var viewportPos = Camera.main.WorldToViewportPoint(position);
        Vector2 screenPos = new Vector2(viewportPos.x * Screen.width, Screen.height * viewportPos.y);

        transform.position = screenPos;
        // Respawn point icons are never rotated.
        transform.rotation = Quaternion.identity;
    }

    public virtual void DrawPlayerDecalOnRespawnPoint(SpawnPoint Point, Color color)
    {
        // Always uses the Type1 ship icon, whatever ship will spawn there.
        icon.UpdateSprite(SingletonObject<HudManager>.Instance.CachedShipTypeIcons[ShipClassEnum.Type1]);
        icon.SetNativeSize();
        icon.color = color;
        var viewportPos = Camera.main.WorldToViewportPoint(Point.transform.position);
        Vector2 screenPos = new Vector2(viewportPos.x * Screen.width, Screen.height * viewportPos.y);

        transform.position = screenPos;
        transform.rotation = Quaternion.Euler(0, 0, (-Point.transform.rotation.eulerAngles.y + 90));
    }
}

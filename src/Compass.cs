/*
 * Rotates the ship icon by camera yaw minus local player yaw, so camera yaw 90 and ship yaw 30
 * give 60 degrees.
 */
using UnityEngine;

public class Compass : MonoBehaviour
{

    public Transform shipIcon;

    private void Update()
    {
        if (SingletonObject<NetworkManager>.Instance.LocalPlayer)
        {
            Vector3 rotation = new Vector3(0.0f, 0.0f, (Camera.main.transform.rotation.eulerAngles.y - SingletonObject<NetworkManager>.Instance.LocalPlayer.transform.rotation.eulerAngles.y));
            shipIcon.transform.localRotation = Quaternion.Euler(rotation);
        }
    }
}

/*
 * Toggles sniper mode. StartZoom puts the HUD into SniperMode and slows camera speed to 0.2 of its
 * base. StopZoom returns the HUD to Default, restores the field of view and speed cached in Start,
 * and clears the camera's lock targets. While the mode is active, Update moves CameraControl's
 * SeaPoint ahead along the camera's line of sight.
 */
using UnityEngine;

public class SniperZoom : SingletonObject<SniperZoom> 
{
    public const float SNIPER_ZOOM_SPEED_KOEF = 0.2f;
    public float zoomFOVSize = 10;
    public Vector2 verticalAngleClamp = new Vector2(2, 30);
    public float SniperBaseFOV = 20;

    public bool useFovLerp = true;
    public float fovLerpSpeed = 5;

    public bool ActiveState { get; private set; }
    public float baseFOV;
    /// <summary>
    /// Cached in Start, so StartZoom and StopZoom need Start to have run first.
    /// </summary>
    Vector3 baseSpeedCamera;

    protected virtual void Start()
    {
        baseSpeedCamera = SingletonObject<CameraControl>.Instance.cameraSpeed;
        baseFOV = Camera.main.fieldOfView;
        ActiveState = false;
    }

    public void ZoomButton()
    {
        if (ActiveState)
        {
            StopZoom();
        }
        else if (!SingletonObject<CameraControl>.Instance.closeUpMode)
        {
            StartZoom();
        }
    }

    public void StartZoom()
    {

        ActiveState = true;

        SingletonObject<HudManager>.Instance.SwitchHudMode(BattleHudTypeEnum.SniperMode);
        SingletonObject<CameraControl>.Instance.cameraSpeed = new Vector3(baseSpeedCamera.x * SNIPER_ZOOM_SPEED_KOEF, baseSpeedCamera.y * SNIPER_ZOOM_SPEED_KOEF, baseSpeedCamera.z * SNIPER_ZOOM_SPEED_KOEF);    

    }

    public void StopZoom()
    {
        ActiveState = false;

        SingletonObject<HudManager>.Instance.SwitchHudMode(BattleHudTypeEnum.Default);
        Camera.main.fieldOfView = baseFOV;
        SingletonObject<CameraControl>.Instance.cameraSpeed = baseSpeedCamera;

        SingletonObject<CameraControl>.Instance.lockTarget = null;
        SingletonObject<CameraControl>.Instance.TargetPlayer = null;
        if (SingletonObject<CameraControl>.Instance.SeaPoint)
        {
            SingletonObject<CameraControl>.Instance.SeaPoint.transform.localPosition = Vector3.zero;
        }
    }

    void Update()
    {
      
  
            
            if (ActiveState)
            {
                var cam = Camera.main;

                
                if (SingletonObject<CameraControl>.Instance.SeaPoint)
                {
                    // Horizontal distance to where the view ray meets height 0: pitch 30 and
                    // height 20 give tan(60°) * 20 ≈ 34.6, and the point is placed at 34.6 / 1.5 ≈
                    // 23.1.
                    var dist = Mathf.Tan(Mathf.Deg2Rad * (90 - cam.transform.rotation.eulerAngles.x)) * cam.transform.position.y;

                    Vector3 euler = cam.transform.localRotation.eulerAngles;

                    SingletonObject<CameraControl>.Instance.SeaPoint.transform.localRotation = Quaternion.Euler(-euler.x, 0, 0);
                    SingletonObject<CameraControl>.Instance.SeaPoint.transform.localPosition =  Vector3.forward * dist / 1.5f;

                }

            }
        
    }

}

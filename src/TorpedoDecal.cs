/*
 * Places an on-screen marker over a torpedo and shows or hides it each frame. Init binds a decal
 * to a torpedo and caches its transform, renderers and bullet component. Update runs Calculate,
 * which decides visibility, moves the marker to the torpedo's screen position and updates the
 * sound manager's nearest-torpedo distance. An enemy torpedo farther than TORPEDO_SHOW_DISTANCE
 * also has its mesh and trail renderers turned off.
 */
using UnityEngine;
using UnityEngine.UI;

public class TorpedoDecal : MonoBehaviour
{

    public const float TORPEDO_SHOW_DISTANCE = 400f;
    // контроллер стрелочки, появляющейся для торпед противника внизу экрана, при его появлении в поле зрения

    public Image image;


    private GameObject torpedo;

    private BaseNetworkPlayer player;

    private Transform torpedoTransform;
    /// <summary>
    /// imageEnabled is the state Calculate wants this frame; imageWasEnabled and trailWasEnabled
    /// remember what was last applied, so the renderers are touched only when the wanted state
    /// changes.
    /// </summary>
    private bool imageEnabled = true;
    private bool imageWasEnabled = true;
    private bool trailWasEnabled = true;
    private MeshRenderer torpedoRenderer;
    private TorpedoBullet torpedoBullet;
    private TrailRenderer torpedoTrailRenderer;
    /// <summary>
    /// Distance from the previous frame, used to tell whether the torpedo is getting closer.
    /// </summary>
    private float LastDistance;


    /// <summary>
    /// The trail renderer is looked up on every Init, so a decal reused from the pool switches the
    /// new torpedo's trail.
    /// </summary>
    public void Init(GameObject topredo, Color color)
    {
        torpedo = topredo;

        image.color = color;

        player = SingletonObject<NetworkManager>.Instance.LocalPlayer;


        torpedoTransform = torpedo.transform;

        torpedoBullet = torpedo.GetComponent<TorpedoBullet>();

        torpedoTrailRenderer = torpedoBullet.deattachableTrail.GetComponent<TrailRenderer>();
        
        torpedoRenderer = torpedo.GetComponent<MeshRenderer>();

    }

    private void Update()
    {
        Calculate();

        if (imageEnabled && !(imageWasEnabled))
        {
            imageWasEnabled = true;
            image.enabled = true;
        }
        else if (!(imageEnabled) && imageWasEnabled)
        {
            imageWasEnabled = false;
            image.enabled = false;
        }

    }




    private void Calculate()
    {


        if (torpedo == null)
        {
            return;
        }

        if (player.IsNullOrMissingReference())
        {
            return;
        }

        if (BattleManager.ExitInProgress)
        {
            return;
        }

        if ((SingletonObject<NetworkManager>.Instance == null) || (SingletonObject<NetworkManager>.Instance.LocalPlayer == null))
        {
            return;
        }

        // GetSide is true for points in front of the camera, so torpedoes behind it get no marker.
        Plane CameraForwardPlane = new Plane(Camera.main.transform.forward, Camera.main.transform.position);
        imageEnabled = CameraForwardPlane.GetSide(torpedo.transform.position);
        
        if (!imageEnabled)
        {
            return;
        }

        if (!torpedoBullet.Activated)
        {
            imageEnabled = false;
            return;
        }

        var distance = Vector3.Distance(player.transform.position, torpedoTransform.position);

        // This range check runs only for activated torpedoes in front of the camera, because the
        // earlier returns skip it otherwise.
        if (torpedoBullet.Owner.isEnemy(SingletonObject<NetworkManager>.Instance.LocalPlayer.Team) && (distance > TORPEDO_SHOW_DISTANCE) )
        {
            imageEnabled = false;
            // Выключаем трейл торпеды если дистанция больше 400 метров независимо от видимости
            EnableTrail(false);
            return;
        }
        else
        {
            // Включаем трейл торпеды если дистанция меньше 400 метров независимо от видимости
            EnableTrail(true);
        }

        if ((torpedoBullet.Owner != player) && (distance <= TORPEDO_SHOW_DISTANCE) && (distance < LastDistance))
        {
            // Keeps the smallest distance among approaching in-range torpedoes not fired by the
            // local player; a stored 0 counts as no value yet.
            if ((SingletonObject<SoundManager>.Instance.TorpedoSignalDistance == 0f) || (distance < SingletonObject<SoundManager>.Instance.TorpedoSignalDistance))
            {
                SingletonObject<SoundManager>.Instance.TorpedoSignalDistance = distance;
            }
        }


        LastDistance = distance;

        var screenPos = Camera.main.WorldToViewportPoint(torpedo.transform.position);
        // Viewport coordinates are converted to pixels and raised 10 pixels: (0.5, 0.2) on a
        // 1920×1080 screen gives (960, 226).
        Vector2 pos = new Vector2(screenPos.x * Screen.width, Screen.height * screenPos.y + 10);
        transform.position = pos;
        transform.rotation = Quaternion.identity;

    }

    private void EnableTrail(bool enable)
    {
        if (enable && !(trailWasEnabled))
        {
            // Clearing a trail that was off drops its old points, so it doesn't draw a streak
            // across the hidden stretch.
            if (!torpedoTrailRenderer.enabled)
            {
                torpedoTrailRenderer.Clear();
            }
            torpedoTrailRenderer.enabled = true;
            if (torpedoRenderer)
            {
                torpedoRenderer.enabled = true;
            }
            trailWasEnabled = true;
        }
        else if (!(enable) && trailWasEnabled)
        {
            torpedoTrailRenderer.enabled = false;
            if (torpedoRenderer)
            {
                torpedoRenderer.enabled = false;
            }
            trailWasEnabled = false;
        }
    }
}

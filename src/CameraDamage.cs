/*
 * Fades two full-screen overlays, a bright one eased toward a target alpha and a damage one that
 * falls linearly. Start sets the bright overlay to full and aims it at zero, FixedUpdate advances
 * both alphas, and OnGUI draws each overlay whose alpha is positive by setting the GUI color's
 * alpha. Awake puts the latest instance in a static field.
 */
using UnityEngine ;

public class CameraDamage : MonoBehaviour 
{
    public static CameraDamage Instance;
    private  const float BRGHTDEST = 0f;
    private const float BRGHTSPEED = 150f;
    public Texture brightTexture;
    private float brightAlpha; 
    private float brightAlphaDest;
    private float brightAlphaSpeed = BRGHTSPEED;
    private float brightAlphaRef;
    public Texture damageTexture;
    private float damageAlpha;
    public float damageAlphaFadeSpeed;

    public bool IsBridgeDone
    {
        get
        {
            // Counts as done once alpha drops below 0.3, before it reaches the zero target.
            return brightAlpha < 0.3f;
        }
    }

    public void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        SetBright(1, 0, BRGHTSPEED);
    }

    void FixedUpdate()
    {
        UpdateBright();
    }

    public void SetBright(float values = 1, float dest = 0, float speed = BRGHTSPEED, bool loading = false)
    {
        brightAlpha = values; brightAlphaDest = dest; brightAlphaSpeed = speed;
    }

    public void SetDamage(float values = 1)
    {
        damageAlpha = values;
    }

    void UpdateBright()
    {
        // The smooth time scales with the step: at a 0.02 s fixed step and speed 150 it is 3, so
        // the fade takes several seconds.
        brightAlpha = Mathf.SmoothDamp(brightAlpha, brightAlphaDest, ref brightAlphaRef, Time.deltaTime * brightAlphaSpeed);
        // The damage alpha can dip slightly below zero, and drawing then skips it.
        if (damageAlpha > 0)
            damageAlpha -= Time.deltaTime * damageAlphaFadeSpeed;
    }

    void DrawBright()
    {
        if (brightTexture && brightAlpha > 0)
        {
            Color tempColor = GUI.color;
            tempColor.a = brightAlpha;
            GUI.color = tempColor;

            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), brightTexture);
        }
        if(damageTexture && damageAlpha > 0)
        {
            Color tempColor = GUI.color;
            tempColor.a = damageAlpha;
            GUI.color = tempColor;

            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), damageTexture);
        }
    }

    public float GetBright()
    {
        return brightAlpha;
    }

    void OnGUI()
    {        
        DrawBright();        
    }
}

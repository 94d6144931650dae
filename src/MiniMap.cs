/*
 * Draws the minimap: player ship markers, capture-point markers, the local player's radar and
 * detection circles, and a camera view triangle. GetPositionInMap turns world x and z into minimap
 * coordinates, using the map size from RespawnManager and the fixed 248-unit map. Update does
 * nothing until a target player is set. After that it redraws the vision elements every frame and
 * the player markers every half second. The circles and triangle are centered on
 * playerIconPosition, which only the marker refresh updates. GetPointDecalNumber hands out point
 * marker indices, and ShowPointOnMap and PointColoring place and fill the marker at a point's
 * DecalIndex.
 */
using Bralavik;
using UnityEngine;
using UnityEngine.UI;

public class MiniMap : SingletonObject<MiniMap>
{
	[Header("Debug")]
	public bool isDebug;

	public float debugRadius = 2600;
	
	public Image miniMapImage;

	public RectTransform playerRadius;

	public Image[] decals;

	public GameObject RadiusGO;
	public GameObject DetectedRadiusGO;
	/// <summary>
	/// Divisor in GetPositionInMap and factor in the circle and point scaling.
	/// </summary>
	float WidthAndHeight = 1.4f;

	public Image[] PointDecals;
	public Image[] PointDecalFills;

	[HideInInspector]
    public BaseNetworkPlayer targetPLayer;

	/// <summary>
	/// Размер миникарты
	/// </summary>
	protected RectTransform mapRect;
	/// <summary>
	/// Размер для иконки
	/// </summary>
	protected float sizeDecal;

    /// <summary>
    /// Set only in Update, from the decal of the player the camera follows.
    /// </summary>
    Vector2 playerIconPosition;

    const float MAP_SIZE = 248;

    /// <summary>
    /// Next point decal index handed out by GetPointDecalNumber; starts at 0.
    /// </summary>
    int PointDecalNumber;

    public GameObject VisionTriangle;
    /// <summary>
    /// Field of view in degrees at which the vision triangle has unit height.
    /// </summary>
    const float ImageAngle = 25;

	public virtual void SetTargetPlayer(BaseNetworkPlayer player)
    {
        targetPLayer = player;
    }

	protected virtual void Start()
    {
        mapRect = miniMapImage.transform as RectTransform;
                
        // decals must hold at least one image; its width is read as the decal size.
        sizeDecal = (decals[0].transform as RectTransform).sizeDelta.x;

        // If no map matches the scene, the sprite set in the inspector stays.
        var map = SingletonObject<Bralavik.SceneManager>.Instance.GetMapByNameNoFilter(Bralavik.SceneManager.GetCurrentSceneName());
        if(map != null)
        {
            miniMapImage.sprite = map.miniMapTexture;
        }
        
        UpdateMiniMapTexture();
    }

    public void PointColoring(CheckPoint CurPoint, Color NeedColor, float fillPercent)
    {
        // fillAmount is the Image fill, which Unity keeps within 0 to 1; for example 0.5 fills
        // half the decal.
        Image Decal = PointDecalFills[CurPoint.DecalIndex];
        Decal.color = NeedColor;
        Decal.fillAmount = fillPercent;
    }

    public void ShowPointOnMap(CheckPoint CurPoint)
    {
        Image Decal = PointDecals[CurPoint.DecalIndex];
        Decal.gameObject.SetActive(true);
        Decal.transform.localPosition = GetPositionInMap(CurPoint.transform.position);
        // Relies on child objects named Text and Fill under the point decal.
        GameObject TextObj = Decal.transform.Find("Text").gameObject;
        TextObj.GetComponent<Text>().text = CurPoint.PointName;
        if (SingletonObject<NetworkManager>.Instance.CurrentMode == GameModeEnum.Epicenter)
        {
            // Example: mapSize.x 2480 gives 1.4 * 248 / 2480 = 0.14, so a range of 300 scales the
            // decal by 300 * 0.14 / 30 = 1.4.
            float scaleKoef = WidthAndHeight * MAP_SIZE / SingletonObject<RespawnManager>.Instance.mapSize.x;
            RectTransform ImageRect = Decal.GetComponent<RectTransform>();
            ImageRect.sizeDelta *= CurPoint.PointRange * scaleKoef / 30;
            RectTransform FillRect = Decal.transform.Find("Fill").GetComponent<RectTransform>();
            FillRect.sizeDelta *= CurPoint.PointRange * scaleKoef / 30;

            TextObj.SetActive(false);
        }
    }

    public void SetPointColor(Color color, int number)
    {
        PointDecals[number].color = color;
    }

    /// <summary>
    /// Returns 0, 1, 2 and so on, one per call.
    /// </summary>
    public int GetPointDecalNumber()
    {
        int currentNumber = PointDecalNumber;
        PointDecalNumber++;
        return currentNumber;
    }

    

    Vector2 GetPositionInMap(Vector3 position)
    {
        Vector2 pos = Vector2.zero;
        // World z goes to minimap y; with mapSize 2480 by 2480 each factor is 0.1, so world x 1000
        // lands at 1000 * 0.1 / 1.4 ≈ 71.4.
        Vector2 koef = new Vector2(MAP_SIZE / SingletonObject<RespawnManager>.Instance.mapSize.x, MAP_SIZE / SingletonObject<RespawnManager>.Instance.mapSize.y);

        pos.x = position.x * koef.x / WidthAndHeight;
        pos.y = position.z * koef.y / WidthAndHeight;

        return pos;
    }

	/// <summary>
	/// Empty hook called at the end of Start for subclasses to override.
	/// </summary>
	protected virtual void UpdateMiniMapTexture()
	{

	}

    protected virtual void DrawPlayerVisionElements()
    {
        // Circles show only while the local player is alive with a ship; the view triangle is
        // updated either way.
        if (SingletonObject<NetworkManager>.Instance.LocalPlayer.CurrentShip != null && SingletonObject<NetworkManager>.Instance.LocalPlayer.isLife)
        {
            var koef = WidthAndHeight * MAP_SIZE / SingletonObject<RespawnManager>.Instance.mapSize.x;
            
            RadiusGO.SetActive(true);
            RadiusGO.transform.localPosition = playerIconPosition;
            // Radius is in world units, so with a factor of 0.14 a radar radius of 1000 gives a
            // scale of 140.
            RadiusGO.transform.localScale = Vector3.one * koef * SingletonObject<NetworkManager>.Instance.LocalPlayer.CurrentShip.CachedCharacteristics[CharacteristicsEnum.RadarRadius];

            DetectedRadiusGO.SetActive(true);
            DetectedRadiusGO.transform.localPosition = playerIconPosition;
            DetectedRadiusGO.transform.localScale = Vector3.one * koef * SingletonObject<NetworkManager>.Instance.LocalPlayer.VisibleRange;
        }
        else
        {
            DetectedRadiusGO.SetActive(false);
            RadiusGO.SetActive(false);
        }

        // Triangle height tracks camera field of view: a field of view of 50 gives 50 / 25 = 2.
        float koefY = (Camera.main.fieldOfView / ImageAngle);
        VisionTriangle.transform.localScale = new Vector3(1, koefY, 1);
        // Turns with camera yaw so the triangle points where the camera looks.
        VisionTriangle.transform.rotation = Quaternion.Euler(180, 0, 90 + Camera.main.transform.rotation.eulerAngles.y);
        // Pushes the triangle along its own negative right axis; with mapSize.x 2480 the offset is
        // 50 - 24800 / 2480 = 40.
        Vector2 prefShift = new Vector2(-VisionTriangle.transform.right.x, -VisionTriangle.transform.right.y) * (50 - 24800 / SingletonObject<RespawnManager>.Instance.mapSize.x);

        VisionTriangle.transform.localPosition = playerIconPosition + prefShift;

    }

    float localUpdateTimer;

    protected virtual void Update()
    {

        if (targetPLayer == null) return;

        DrawPlayerVisionElements();

        localUpdateTimer += Time.deltaTime;

        
        // Player decals refresh at most once every 0.5 s, while the vision elements above update
        // every frame.
        if (localUpdateTimer < 0.5) 
            return;
    
        localUpdateTimer = 0;

        for (int i = 0; i < decals.Length; i++)
        {
            // Slots past the player count, dead players and players without a ship are hidden.
            if ( i < SingletonObject<NetworkManager>.Instance.Players.Count && SingletonObject<NetworkManager>.Instance.Players[i].isLife && SingletonObject<NetworkManager>.Instance.Players[i].CurrentShip != null)
            {
                var target = SingletonObject<NetworkManager>.Instance.Players[i];

                // Allies always show; enemies show only when isAlliesTeamRange reports them.
                bool isNeedDraw = SingletonObject<VisionManager>.Instance.isAlliesTeamRange(target, SingletonObject<NetworkManager>.Instance.LocalPlayer) || !SingletonObject<NetworkManager>.Instance.Players[i].isEnemy(SingletonObject<NetworkManager>.Instance.LocalPlayer.Team);

                if (isNeedDraw)
                {
                    Vector2 pos = GetPositionInMap(SingletonObject<NetworkManager>.Instance.Players[i].transform.position);
                    decals[i].transform.localPosition = pos;
                    // Converts world yaw to UI rotation: yaw 0 gives 90 degrees and yaw 90 gives
                    // 0.
                    decals[i].transform.rotation = Quaternion.Euler(0, 0, 90 - target.transform.rotation.eulerAngles.y);

                    var isEnemy = SingletonObject<NetworkManager>.Instance.Players[i].isEnemy(SingletonObject<NetworkManager>.Instance.LocalPlayer.Team);
                    // GetClassIcon's last argument is true for enemies outside the local player's
                    // radar range.
                    var ShowIcon = isEnemy && !SingletonObject<VisionManager>.Instance.inRadarRange(target, SingletonObject<NetworkManager>.Instance.LocalPlayer);
                    decals[i].sprite = SingletonObject<InventoryManager>.Instance.GetClassIcon(target.CurrentShip.classType, false, ShowIcon);

                    Color newColor;
                    // The ship the camera follows is drawn white and sets playerIconPosition;
                    // others use HudManager's team colors.
                    if (target.transform == SingletonObject<CameraControl>.Instance.target)
                    {
                        newColor = Color.white;
                        playerIconPosition = pos;
                    }
                    else if (SingletonObject<NetworkManager>.Instance.Players[i].isEnemy(SingletonObject<NetworkManager>.Instance.LocalPlayer.Team))
                    {
                        newColor = SingletonObject<HudManager>.Instance.enemyColor;
                    }
                    else
                    {
                        newColor = SingletonObject<HudManager>.Instance.alliesColor;
                    }

                    decals[i].color = newColor;

                    decals[i].gameObject.SwitchActive(true);

                }
                else
                {

                    decals[i].gameObject.SwitchActive(false);

                }

            }
            else
            {

                decals[i].gameObject.SwitchActive(false);

            }
        }

    }
}

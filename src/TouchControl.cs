/*
 * Turns one finger's touch inside this RectTransform's anchor area into a 2D Value. In stick mode
 * the value is the offset from where the finger landed. In Swap control mode it is the finger's
 * per-frame motion in screen heights per second. Update sends a new touch in the area to
 * RegisterTouch and later phases of the tracked finger to ProcessTouch, which sets the value or,
 * on release, resets it at once or after a short delay. touchId is the shared state: -1 means no
 * finger is tracked, and DrawStick shows the base and knob only while one is.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class TouchControl : BaseAxisControl
{
  [Range(0.01f, 0.5f)]
  private float absoluteMaxStickTravel;
  [Range(0.01f, 0.5f)]
  public float screenHeightRelativeMaxTravel;
  private float dpiSensivityModifier;
  protected Vector2 touchOrigin;
  private TouchOrigin TouchInfo;
  private Coroutine resetPositionCoroutine;
  public float deadZone = 3f;
  protected int touchId = -1;
  public bool needToWaitDelayBeforeReset = true;
  private float resetStickPositionDelay = 0.11f;
  public GameObject _stick;
  public GameObject _socle;

  private void Start()
  {
    // Max travel in pixels: a 1080-pixel-high screen with 0.1 gives 108 pixels, and the stick
    // value reaches magnitude 1 at that distance.
    this.absoluteMaxStickTravel = Screen.height * this.screenHeightRelativeMaxTravel;
    // Equals 1 at 150 dpi and 0.5 at 300 dpi; a reported dpi of 0 falls back to 150, giving 1.
    this.dpiSensivityModifier = 150f / (Screen.dpi == 0.0 ? 150f : Screen.dpi);
    this.TouchInfo = new TouchOrigin();
  }

  private void OnDisable() => this.ResetJoysticPositionImplementation();

  public override void Reset() => this.Value = Vector2.zero;

  public virtual void Update()
  {
    if (UnityEngine.Input.touchCount > 0)
    {
      Touch[] touches = UnityEngine.Input.touches;
      RectTransform transform = (RectTransform) this.transform;
      // Rect takes x, y, width, height; the area runs from the anchorMin corner to the anchorMax one.
      Rect touchArea = new Rect(transform.anchorMin.x * Screen.width, transform.anchorMin.y * Screen.height, (transform.anchorMax.x - transform.anchorMin.x) * Screen.width, (transform.anchorMax.y - transform.anchorMin.y) * Screen.height);
      foreach (Touch touch in touches)
      {
        // Only one finger is tracked; other fingers' touches are ignored while touchId is set, and
        // the tracked finger touching again before its reset delay is registered anew.
        if (touch.phase == TouchPhase.Began && touchArea.Contains(touch.position) && (this.touchId == -1 || touch.fingerId == this.touchId))
        {
          // If the first touch of the frame has just begun over a UI element while one is
          // selected, the loop ends and no further touch is handled this frame.
          if (UnityEngine.Input.GetTouch(0).phase == TouchPhase.Began && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(UnityEngine.Input.GetTouch(0).fingerId) && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != null)
            break;
          this.RegisterTouch(touch);
        }
        else if (touch.fingerId == this.touchId)
          this.ProcessTouch(touch);
      }
    }
    if (SingletonObject<Settings>.Instance.ControlType != ControlTypeEnum.Swap)
      this.DrawStick();
    else
      this.HideStick();
  }

  protected virtual void RegisterTouch(Touch touch)
  {
    // Stopping a pending delayed reset lets the new touch take over without the coroutine later
    // clearing touchId and Value.
    if (this.resetPositionCoroutine != null)
      this.StopCoroutine(this.resetPositionCoroutine);
    this.touchId = touch.fingerId;
    this.touchOrigin = touch.position;
    this.TouchInfo.touchID = touch.fingerId;
    this.TouchInfo.position = touch.position;
  }

  protected virtual void ProcessTouch(Touch touch)
  {
    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
    {
      // Swap mode resets at once on release; stick mode waits resetStickPositionDelay seconds
      // unless needToWaitDelayBeforeReset is off.
      if (SingletonObject<Settings>.Instance.ControlType == ControlTypeEnum.Swap)
      {
        this.ResetJoysticPositionImplementation();
      }
      else
      {
        if (this.resetPositionCoroutine != null)
          this.StopCoroutine(this.resetPositionCoroutine);
        if (this.needToWaitDelayBeforeReset)
          this.resetPositionCoroutine = this.StartCoroutine(this.ResetJoysticPositionAfterTimeout(this.resetStickPositionDelay));
        else
          this.ResetJoysticPositionImplementation();
      }
    }
    else
    {
      Vector2 controlValue = SingletonObject<Settings>.Instance.ControlType == ControlTypeEnum.Swap ? this.GetRelativeSwapControlValue(touch) : this.GetRelativeStickControlValue(touch);
      if (this.invertY)
        this.Value = new Vector2(controlValue.x, controlValue.y * -1f);
      else
        this.Value = new Vector2(controlValue.x, controlValue.y);
    }
  }

  protected virtual Vector2 GetRelativeSwapControlValue(Touch touch)
  {
    Vector2 delta = Vector2.zero;
    // Delta stays zero if this touch is not the registered finger, so the value is zero for that
    // frame.
    if (this.TouchInfo.touchID == touch.fingerId)
    {
      delta = touch.position - this.TouchInfo.position;
      this.TouchInfo.position = touch.position;
    }
    this.touchOrigin = touch.position;
    // Dividing by screen height and frame time gives screen heights per second: 10 pixels on a
    // 1000-pixel screen in 0.02 s yields 0.5.
    Vector2 relativeDelta = delta / Screen.height;
    return relativeDelta / Time.deltaTime;
  }

  protected virtual Vector2 GetRelativeStickControlValue(Touch touch)
  {
    Vector2 offset = touch.position - this.touchOrigin;
    float distance = offset.magnitude;
    if (distance < this.deadZone)
      return Vector2.zero;
    Vector2 clampedOffset = Vector2.ClampMagnitude(offset, this.absoluteMaxStickTravel);
    Vector2 result = clampedOffset / this.absoluteMaxStickTravel;
    // The smaller axis gets its own 0.2 dead band and is rescaled to keep its full range, so (0.5,
    // 0.9) becomes (0.375, 0.9) and (0.1, 0.9) becomes (0, 0.9). Equal magnitudes fall to the else
    // branch, which adjusts y.
    if (Mathf.Abs(result.x) < Mathf.Abs(result.y))
    {
      if (Mathf.Abs(result.x) < 0.2f)
        result.x = 0.0f;
      else
        result.x = (float) (((double) result.x - 0.20000000298023224 * (double) Mathf.Sign(result.x)) / 0.800000011920929);
    }
    else if (Mathf.Abs(result.y) < 0.2f)
      result.y = 0.0f;
    else
      result.y = (float) (((double) result.y - 0.20000000298023224 * (double) Mathf.Sign(result.y)) / 0.800000011920929);
    return result;
  }

  private void HideStick()
  {
    this._socle.SetActive(false);
    this._stick.SetActive(false);
  }

  private void DrawStick()
  {
    bool isTouching = this.touchId != -1;
    if (this._socle == null || this._stick == null)
      return;
    this._socle.SetActive(isTouching);
    this._stick.SetActive(isTouching);
    if (!isTouching)
      return;
    RectTransform socleTransform = this._socle.GetComponent<RectTransform>();
    RectTransform stickTransform = this._stick.GetComponent<RectTransform>();
    socleTransform.position = this.touchOrigin;
    this.ForTouchById(this.touchId, touch =>
    {
      Vector2 position = touch.position;
      Vector2 offset = position - this.touchOrigin;
      // Clamping keeps the knob within absoluteMaxStickTravel of the base, the same distance at
      // which Value reaches magnitude 1.
      offset = Vector2.ClampMagnitude(offset, this.absoluteMaxStickTravel);
      stickTransform.position = this.touchOrigin + offset;
    });
  }

  private void ForTouchById(int touchId, UnityAction<Touch> callback)
  {
    foreach (Touch touch in UnityEngine.Input.touches)
    {
      if (touch.fingerId == touchId)
      {
        callback(touch);
        break;
      }
    }
  }

  private void ResetJoysticPositionImplementation()
  {
    this.touchId = -1;
    this.Value = Vector2.zero;
  }

  public IEnumerator ResetJoysticPositionAfterTimeout(float timeout)
  {
    yield return new WaitForSeconds(timeout);
    // After the timeout, clears tracking and the value, then drops the stored coroutine handle.
    this.ResetJoysticPositionImplementation();
    this.resetPositionCoroutine = null;
  }

  public struct TouchOrigin
  {
    public int touchID;
    public Vector2 position;
  }
}

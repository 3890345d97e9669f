/*
 * Scrolls a ScrollRect vertically in fixed content-height steps with up and down buttons. ScrollUp
 * and ScrollDown only move a target normalised position, which is snapped to whole steps and
 * clamped to [0,1]. Update smooth-damps the real position toward that target and shows the buttons
 * only when the content is taller than the viewport. An ItemCompleted event jumps straight to the
 * top, and the subscription is released on destroy.
 */
using MimeDex.EventSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Scroll
{
  [System.Serializable]
  public class BooleanEvent : UnityEngine.Events.UnityEvent<bool> { }

  [RequireComponent(typeof(ScrollRect))]
  public class ScrollViewButton : MonoBehaviour
  {
    /// <summary>
    /// Measured in the same units as the content and viewport heights.
    /// </summary>
    [SerializeField]
    protected float step;
    [SerializeField]
    protected float speed = 10;

    [SerializeField]
    protected Button upButton;
    [SerializeField]
    protected Button downButton;

    private float targetVerticalNormalizedPosition = 0;
    private const float SMOOTH_TIME = 0.15f;
    private GameEventBus.Subscription itemEvent;
    private float velocity = 0;

    public Rect ContentRect => scrollRect.content.rect;

    public Rect ViewportRect => scrollRect.viewport.rect;

    private ScrollRect scrollRect;

    public bool CanScroll => ContentRect.height > ViewportRect.height;

    /// <summary>
    /// For example, content 600, viewport 200, step 100 and target 0.5 give (0.5 × 400) / 100 = 2.
    /// </summary>
    public int ScrollIndex => Mathf.RoundToInt((1f - targetVerticalNormalizedPosition) * (ContentRect.height - ViewportRect.height) / step);

    // Use this for initialization
    void Start()
    {
      scrollRect = GetComponent<ScrollRect>();

      targetVerticalNormalizedPosition = scrollRect.verticalNormalizedPosition;

      itemEvent = GameEventBus.Subscribe(GameEventBus.EventNames.ItemCompleted);
      itemEvent.On((_) =>
      {
        scrollRect.verticalNormalizedPosition = 1f;
        targetVerticalNormalizedPosition = 1f;
        velocity = 0;
      });
    }

    private void OnDestroy()
    {
      itemEvent.Off();
    }

    // Update is called once per frame
    void Update()
    {
      var canScroll = CanScroll;
      upButton.gameObject.SetActive(canScroll);
      downButton.gameObject.SetActive(canScroll);

      var curPos = targetVerticalNormalizedPosition;
      double localStep = step / (ContentRect.height - ViewportRect.height);
      // Each button turns non-interactable within a tenth of a step of its end. With a range of
      // 400 and step 100, localStep is 0.25, so up disables at 0.975 or above.
      upButton.interactable = curPos < (1f - localStep * 0.1f);
      downButton.interactable = curPos > (localStep * 0.1f);

      scrollRect.verticalNormalizedPosition =
        Mathf.SmoothDamp(
        scrollRect.verticalNormalizedPosition,
        targetVerticalNormalizedPosition,
        ref velocity,
        SMOOTH_TIME);
    }


    public void SkipAnimation()
    {
      scrollRect.verticalNormalizedPosition = targetVerticalNormalizedPosition;
      velocity = 0;
    }

    public void ScrollUp()
    {
      if (targetVerticalNormalizedPosition == 1f)
      {
        return;
      }

      double position = targetVerticalNormalizedPosition;
      var step = ComputeStep();
      position += step;
      // Snaps to whole steps. With localStep 0.25 and a target of 0.6, adding a step gives 0.85,
      // which rounds to 3 steps, so the target becomes 0.75.
      position = Mathf.RoundToInt((float)(position / step)) * step;

      targetVerticalNormalizedPosition = Mathf.Min((float)position, 1);
    }

    public void ScrollDown()
    {
      if (targetVerticalNormalizedPosition == 0f)
      {
        return;
      }

      double position = targetVerticalNormalizedPosition;
      var step = ComputeStep();
      position -= step;
      position = Mathf.RoundToInt((float)(position / step)) * step;


      targetVerticalNormalizedPosition = Mathf.Max((float)position, 0);
    }

    double ComputeStep()
    {
      if (ContentRect.height <= ViewportRect.height)
      {
        return 0;
      }

      // Converts the pixel step into a fraction of the scrollable range, which is content height
      // minus viewport height.
      return step / (ContentRect.height - ViewportRect.height);
    }
  }
}

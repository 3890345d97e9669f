/*
 * Runs the dialogue balloon, the choice list and the narrator panel as coroutines that callers
 * yield on until each interaction ends. SetDialogue prepares the balloon with the canvas off,
 * plays either an appear or an adapt sequence, runs lettering, and then waits on input, on a timer
 * or on both, depending on "autoclose". lastSpeaker carries state between SetDialogue calls.
 * isLetteringRunning lets SetChoice wait for a balloon still being lettered. OnBalloonShown and
 * OnBalloonHidden are raised around each dialogue.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Game.Effects.PostProcessing;
using Game.Utilities;
using MimeDex.Extensions;
using System.Collections.Generic;

namespace Game.UI
{
  public class MessageFacade : Singleton<MessageFacade>
  {
    [HavingComponents(typeof(BalloonMessageController))]
    [SerializeField]
    protected GameObject message;

    [HavingComponents(typeof(ChoicesController))]
    [SerializeField]
    protected GameObject choices;

    [HavingComponents(typeof(NarratorController))]
    [SerializeField]
    protected GameObject narrator;

    [SerializeField]
    protected CanvasGroup canvasGroup;

    [Header("Audio")]
    [SerializeField]
    public AudioInfo popupAudio;
    [Header("Balloon sequences")]
    [SerializeField]
    public CoroutineSteps OnBalloonAppear;
    [SerializeField]
    public CoroutineSteps OnBalloonAdapt;
    [SerializeField]
    public CoroutineSteps LetteringRoutine;
    [SerializeField]
    public CoroutineSteps OnBalloonHide;
    [SerializeField]
    public UnityEvent OnCancelLettering;
    /// <summary>
    /// Default for "autoclose". A negative value waits for a key. Zero closes when lettering ends
    /// or a key is pressed. A positive value waits that many seconds after lettering.
    /// </summary>
    public const float WAIT_FOR_KEYS = -1f;

    /// <summary>
    /// Set only when "keep" is true. A following call with the same non-null speaker then runs
    /// OnBalloonAdapt and plays no popup sound.
    /// </summary>
    private GameObject lastSpeaker;
    public GameObject Message { get { return message; } }
    public GameObject Choices { get { return choices; } }
    public GameObject Narrator { get { return narrator; } }
    private bool isLetteringRunning;
    /// <summary>
    /// Initialised to empty lambdas so they can be invoked without a null check.
    /// </summary>
    public static Action OnBalloonShown = () => { };
    public static Action OnBalloonHidden = () => { };

    /// <summary>
    /// The panels are active for one frame while the canvas group is at zero alpha, then
    /// deactivated before alpha returns to 1, so nothing is visible meanwhile.
    /// </summary>
    IEnumerator Start()
    {
      canvasGroup.alpha = 0;
      SetEnabledAll(true);
      yield return 0;
      SetEnabledAll(false);
      canvasGroup.alpha = 1;
    }

    public IEnumerator SetDialogue(GameObject speaker, string newText, Params parameters = null)
    {
      parameters = Params.Default(parameters,
        "autoclose", WAIT_FOR_KEYS);

      yield return 0; //-> Needed for icons inside message
      SetCanvasEnabled(false);
      Message.SetActive(true);
      BalloonMessageController script = Message.GetComponent<BalloonMessageController>();
      script.PrepareDialogue(speaker, newText, parameters.Get<bool>("thinking"), parameters.Get<Vector2>("offset"));
      SetCanvasEnabled(true);
      script.ShowDialogue();

      // A null speaker always counts as new, so it gets the appear sequence and the sound.
      if (lastSpeaker != speaker || speaker == null)
      {
        popupAudio.Play();
        yield return StartCoroutine(OnBalloonAppear.Invoke());
      }
      else
      {
        yield return StartCoroutine(OnBalloonAdapt.Invoke());
      }

      script.ShowText();

      isLetteringRunning = true;

      var balloonShow = this.StartStatefulCoroutine(LetteringRoutine.Invoke());
      var autoclose = parameters.Get<float>("autoclose");

      OnBalloonShown();

      if (autoclose < 0)
      {
        //Wait for key
        var waitForInput = this.StartStatefulCoroutine(IControl.WaitForInput());
        
        yield return StartCoroutine(StatefulCoroutineUtils.WaitFirstComplete(waitForInput, balloonShow));

        // A key pressed during lettering stops it, raises OnCancelLettering and then waits for a
        // second press before closing.
        if (waitForInput.isComplete)
        {
          //Show all the remaining tex
          this.StopStatefulCoroutine(balloonShow, false);
          OnCancelLettering.Invoke();
          yield return StartCoroutine(IControl.WaitForInput());
        }

        isLetteringRunning = false;
        // When lettering finished first, this yield is what waits for the key press.
        yield return waitForInput.coroutine;
        
      }
      else if (autoclose > 0)
      {
        // For example, autoclose 2 waits for the full lettering and then 2 more seconds; input
        // cannot shorten either part.
        yield return balloonShow.coroutine;
        isLetteringRunning = false;
        yield return new WaitForSeconds(autoclose);
      }
      else
      {
        //Wait for key
        var waitForInput = this.StartStatefulCoroutine(IControl.WaitForInput());

        yield return StartCoroutine(StatefulCoroutineUtils.WaitFirstComplete(waitForInput, balloonShow));
        // Zero autoclose: whichever comes first, input or lettering end, closes the balloon
        // without a second key press.
        this.StopStatefulCoroutine(balloonShow, false);
        OnCancelLettering.Invoke();
        isLetteringRunning = false;
      }

      if (parameters.Get<bool>("keep"))
      {
        lastSpeaker = speaker;
      }
      else
      {
        //Hide balloon
        lastSpeaker = null;
        yield return StartCoroutine(OnBalloonHide.Invoke());
        //Must be here: hides also the speaker
        SetEnabledAll(false);
      }


      OnBalloonHidden();
      yield return 0;
    }

    public IEnumerator SetChoice(Dictionary<string, bool> choices)
    {
      //Needed for icons inside message
      yield return 0;
      // A choice list never appears over a balloon that is still lettering.
      yield return new WaitWhile(() => isLetteringRunning);

      //Prepare choices
      SetCanvasEnabled(false);
      Choices.SetActive(true);
      ChoicesController script = Choices.GetComponent<ChoicesController>();
      popupAudio.Play();
      script.PrepareChoices(choices);
      SetCanvasEnabled(true);
      
      //Wait for layout equilibrium
      yield return new WaitForSeconds(0.5f);

      // Called only after the half-second wait, once the choice layout has had time to settle.
      script.MarkReady();

      yield return StartCoroutine(script.WaitChoice(choices));
      // Also deactivates the message and narrator panels, not just the choices.
      SetEnabledAll(false);
      yield return 0;
    }

    public IEnumerator SetNarrator(string message, NarratorOptions options = null)
    {
      Narrator.SetActive(true);
      NarratorController script = Narrator.GetComponent<NarratorController>();

      yield return StartCoroutine(script.Show(message, options));
      Narrator.SetActive(false);
    }

    public void SetCanvasEnabled(bool value)
    {
      GetComponent<Canvas>().enabled = value;
    }

    public void SetEnabledAll(bool value)
    {
      Message.SetActive(value);
      Choices.SetActive(value);
      Narrator.SetActive(value);

    }

    public bool IsMessageRunning
    {
      get
      {
        return Message.activeInHierarchy;
      }
    }


    #region Scale
    public static IEnumerator UIScaleTo(RectTransform rectTransform, Vector3 finalScale, float duration)
    {
      return UIScaleTo(rectTransform, finalScale, duration, Linear.EaseNone);
    }

    /// <summary>
    /// Interpolates from the scale read at the start, feeding easing a normalised time in [0,1].
    /// For example, with duration 0.5 and linear easing, time 0.25 gives the halfway scale. A
    /// duration of 0 or less skips the loop and snaps to finalScale.
    /// </summary>
    public static IEnumerator UIScaleTo(RectTransform rectTransform, Vector3 finalScale, float duration, EaseDelegate easing)
    {
      float time = 0.0f;
      var currentScale = rectTransform.localScale;
      while (time < duration)
      {
        rectTransform.localScale = currentScale + (finalScale - currentScale) * (float)easing(time / duration, 0, 1, 1);
        yield return 0;
        time += Time.deltaTime;
      }

      rectTransform.localScale = finalScale;
    }
    #endregion
  }
}

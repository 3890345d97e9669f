/*
 * Shows a tap marker that follows a subject. PlaceIcon attaches it, restarts the particles, fades
 * in the centre, then enables tapping and shows the suggestion text after 4 seconds. Update keeps
 * the marker at the subject's upper point plus Offset and, while active, calls OnClick on a press
 * inside the collider. OnClick fades everything out, scatters the ring particles, detaches the
 * subject and dispatches TapAnswered. Start must run before PlaceIcon because it captures the
 * emission rate that PlaceIcon restores.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TapInteractionController : MonoBehaviour
{
    public TextMeshPro Suggestion;
    public SpriteRenderer Center;
    public ParticleSystem ParticlesRing;
    public ParticleSystem ParticlesSecondary;
    public Vector2 Offset;

    Collider2D _collider;
    Tweener textTween;

    readonly SubjectPosition subjectPosition = new SubjectPosition();
    ParticleSystem.MinMaxCurve originalRateOverTime;

    bool isActive = false;
    GameObject Subject;

    void Start()
    {
        _collider = GetComponent<Collider2D>();
        // Saved so PlaceIcon can restore the rate after OnClick has set it to zero.
        originalRateOverTime = ParticlesRing.emission.rateOverTime;
    }

    [MimeDex.EventSystem.EventCallable]
    public IEnumerator PlaceIcon(GameObject subject)
    {
        // Stops a pending delayed fade from an earlier show or hide, which could otherwise
        // override the new state.
        if(textTween != null) textTween.Kill();

        Subject = subject;
        
        ParticlesRing.gameObject.SetActive(true);
        ParticlesSecondary.gameObject.SetActive(true);

        var emission = ParticlesRing.emission;
        emission.rateOverTime = originalRateOverTime;

        ParticlesSecondary.Play();
        ParticlesRing.Play();

        Center.transform.DOScale(1, 0.5f);
        
        UpdateSubjectPosition();

        yield return Center.DOFade(1, 0.5f).WaitForCompletion();

        // Taps are accepted only after the half-second fade-in completes.
        isActive = true;

        textTween = Suggestion.DOFade(1, 1).SetDelay(4);
    }

    public void OnClick()
    {
        isActive = false;
        if(textTween != null) textTween.Kill();
        textTween = Suggestion.DOFade(0, 1);
        Center.DOFade(0, 1);
        Center.transform.DOScale(2, 1);

        ParticlesSecondary.Stop();
        
        var emission = ParticlesRing.emission;
        emission.rateOverTime = 0; // disable emission

        int size = ParticlesRing.particleCount;

        // Existing ring particles are copied out, each is given a random velocity of up to 3 and
        // one second of life, and they are written back, so the ring bursts outward and dies out.
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[size];
        ParticlesRing.GetParticles(particles);

        for(int i = 0; i < particles.Length; i++)
        {
            particles[i].velocity = Random.insideUnitCircle * 3;
            particles[i].remainingLifetime = 1;
        }

        ParticlesRing.SetParticles(particles, size);

        // Clearing the subject stops Update from moving the marker.
        Subject = null;

        GameEventBus.DispatchEvent(GameEventBus.EventNames.TapAnswered, null);
    }

    void Update()
    {
        // Runs before the active check so the marker keeps following during the fade-in.
        UpdateSubjectPosition();

        if (!isActive) return;

        if(IControl.GetMouseButtonDown(0) && _collider.OverlapPoint(IControl.cursorWorldPoint))
        {
            OnClick();
        }
    }

    void UpdateSubjectPosition()
    {
        if(Subject != null)
        {
            subjectPosition.Update(Subject);
            transform.position = Subject.transform.position + subjectPosition.Upper + (Vector3) Offset;
        }       
    }
}

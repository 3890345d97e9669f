/*
 * Exposes the sibling particle system to the event system through callable coroutines that start,
 * stop or reconfigure it. Each one finishes after a single yield. The component is cached in
 * Awake, so the callables assume Awake has already run.
 */
using System.Collections;
using UnityEngine;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using DG.Tweening;
using Spine;
using Spine.Unity;

namespace Game.Gameplay
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleSystemCallable : MonoBehaviour, IEventCallable
    {
        private ParticleSystem particles;

        private void Awake()
        {
            particles = GetComponent<ParticleSystem>();
        }

        [EventCallable]
        private IEnumerator StartParticles()
        {
            particles.Play();
            yield return 0;
        }

        [EventCallable]
        private IEnumerator StopParticles()
        {
            particles.Stop();
            yield return 0;
        }

        [EventCallable("enabled", "disabled")]
        private IEnumerator SetPrewarm(string value)
        {
            particles.Clear();
            var main = particles.main;
            // Any value other than exactly "enabled" turns prewarm off. Clear removes already-live
            // particles before the setting changes.
            main.prewarm = value == "enabled";
            yield return 0;
        }
    }
}

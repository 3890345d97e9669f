/*
 * Shortens the life of particles as they enter this system's trigger. Each entering particle gets
 * its remaining lifetime set to lifetime, and its velocity set to zero when resetVelocity is on.
 * It also runs in the editor.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Game.Gameplay.Tubes
{
	[ExecuteAlways]
	public class ParticleKiller : MonoBehaviour
	{
		[SerializeField]
		protected bool resetVelocity;
		[SerializeField]
		protected float lifetime = 0.1f;

		private List<ParticleSystem.Particle> particles = new List<ParticleSystem.Particle>(100);

		private ParticleSystem particle;

		private void Awake()
		{
			particle = GetComponent<ParticleSystem>();
		}

		private void OnParticleTrigger()
		{
			if (particle == null) {
				return;
			}
			particles.Clear();
			var tot = particle.GetTriggerParticles(
				ParticleSystemTriggerEventType.Enter, particles
			);
			if (tot == 0) {
				return;
			}
			for (int i = 0; i < tot; i++) {
				// Particle is a struct, so the edited copy must be stored back in the list before
				// SetTriggerParticles writes the list to the system.
				var p = particles[i];
				p.remainingLifetime = lifetime;
				if (resetVelocity) {
					p.velocity = Vector3.zero;
				}
				particles[i] = p;
			}
			particle.SetTriggerParticles(ParticleSystemTriggerEventType.Enter, particles);
		}
	}
}

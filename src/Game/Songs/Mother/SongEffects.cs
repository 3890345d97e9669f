/*
 * Shows a particle band and a glow between a subject and a related character while one particular
 * song is active. It listens on the game event bus only while enabled. Update reshapes the emitter
 * each frame to span the two characters and keeps the effects camera on the main camera's
 * position. ExecuteAlways makes OnEnable place the shape in the editor as well.
 */
using DG.Tweening;

using MimeDex.EventSystem;

using UnityEngine;

namespace Game.Songs.Mother
{
    [ExecuteAlways]
    [RequireComponent(typeof(ParticleSystem))]
    public class SongEffects : MonoBehaviour
    {
        [SerializeField] protected Camera effectsCamera;
        [SerializeField] protected Transform subject;
        [SerializeField] protected Vector3 subjectOffset;
        [SerializeField] protected Transform relatedCharacter;
        [SerializeField] protected Vector3 relatedCharacterOffset;
        [SerializeField] protected SpriteRenderer glowSprite;

        /// <summary>
        /// Uses the raw positions, without the offsets applied in SetupParticlePosition.
        /// </summary>
        float TotalDistance => (relatedCharacter.position - subject.position).magnitude;

        private bool isActive = false;

        protected ParticleSystem particleSystem;

        void Awake()
        {
            particleSystem = GetComponent<ParticleSystem>();
        }

        private void OnEnable()
        {
            GameEventBus.OnEvent += OnEvent;
            // Places the shape on enable so it is already correct before any song activates it.
            SetupParticlePosition();
        }

        private void OnDisable()
        {
            GameEventBus.OnEvent -= OnEvent;
        }

        /// <summary>
        /// SongSelected with id 2 starts the effect; ResetSongPlayer and PrepareInterpreterEvent stop it.
        /// </summary>
        private void OnEvent(GameEventBus.EventNames name, Params param)
        {
            if (name == GameEventBus.EventNames.SongSelected && param.Get<int>("id") == 2)
            {
                particleSystem.Play();
                glowSprite.DOFade(1, 0.1f);
                glowSprite.gameObject.SetActive(true);
                isActive = true;
                return;
            }

            // Either event turns the effect off, so Update stops tracking positions.
            if (name == GameEventBus.EventNames.ResetSongPlayer || name == GameEventBus.EventNames.PrepareInterpreterEvent)
            {
                isActive = false;
                glowSprite.DOFade(0, 0.1f);
                particleSystem.Stop();
                glowSprite.gameObject.SetActive(false);
                return;
            }
        }

        private void Update()
        {
            if (!isActive)
                return;

            SetupParticlePosition();
            // Copying the main camera's position keeps the effects layer aligned with the scene
            // view.
            effectsCamera.transform.position = Camera.main.transform.position;
            glowSprite.transform.position = subject.position;
        }

        private void SetupParticlePosition()
        {
            var relatedPosition = relatedCharacter.position + relatedCharacterOffset;
            var subjecPosition = subject.position + subjectOffset;

            var newShape = particleSystem.shape;
            // A radius of half the distance spans both characters. For example, characters 4 units
            // apart give a radius of 2.
            newShape.radius = TotalDistance * 0.5f;

            var dif = (subjecPosition - relatedPosition).normalized;
            // Turns the shape along the direction from the related character to the subject. A
            // direction of (0, 1) gives 90 degrees.
            newShape.rotation = new Vector3(0, 0, Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg);
            // Centers the shape on the midpoint of the two offset points, written as an offset
            // from this object's position.
            newShape.position = ((relatedPosition + subjecPosition) * 0.5f) - transform.position;
        }
    }
}

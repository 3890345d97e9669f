/*
 * Lets event scripts shake the camera using named presets configured in the inspector. Each
 * callable looks up a preset by exact name; if none matches it logs an error and ends. Otherwise
 * it runs a DOTween shake and waits for it to finish before completing. One callable shakes the
 * follow offset held by CameraFollow.Instance, the other shakes its transform position.
 */
using System.Collections;
using UnityEngine;
using MimeDex.EventSystem;
using System.Linq;
using DG.Tweening;
using MimeDex.Extensions;

namespace Game.Gameplay
{
    [System.Serializable]
    public class ShakeConfiguration
    {
        [SerializeField]
        protected string name;
        [SerializeField]
        protected float time;
        [SerializeField]
        protected Vector3 strength;

        [SerializeField]
        protected int vibrato = 10;
        [SerializeField]
        protected int randomness = 90;

        public string Name { get { return name; } }
        public float Time { get { return time; } }
        public Vector3 Strength { get { return strength; } }
        public int Vibrato { get { return vibrato; } }
        public int Randomness { get { return randomness; } }
    }

    public class ScreenShakeCallable : MonoBehaviour, IEventCallable
    {
        [SerializeField]
        protected ShakeConfiguration[] configurations;

        [EventCallable]
        private IEnumerator ShakeScreen(string configName)
        {
            // FirstOrDefault means only the first preset is used when names are duplicated.
            var configuration = configurations.FirstOrDefault(c => c.Name == configName);
            if (configuration == null)
            {
                Debug.LogErrorFormat("No such configuration {0}", configName);
                yield break;
            }
            // Tweens CameraFollow's SubjectCurrentOffset through a getter/setter pair; yielding
            // WaitForCompletion holds the calling event until the shake ends.
            yield return DOTween.Shake(() => CameraFollow.Instance.SubjectCurrentOffset,
                to => CameraFollow.Instance.SubjectCurrentOffset = to,
                configuration.Time, configuration.Strength, configuration.Vibrato, configuration.Randomness).WaitForCompletion();
        }

        [EventCallable]
        private IEnumerator ShakeScreenPosition(string configName)
        {
            var configuration = configurations.FirstOrDefault(c => c.Name == configName);
            if (configuration == null)
            {
                Debug.LogErrorFormat("No such configuration {0}", configName);
                yield break;
            }
            // Shakes the camera transform directly; the camera's follow logic leaves the position
            // where the shake puts it while the shake runs.
            yield return DOTween.Shake(() => CameraFollow.Instance.transform.position,
                to => CameraFollow.Instance.transform.position = to,
                configuration.Time, configuration.Strength, configuration.Vibrato, configuration.Randomness).WaitForCompletion();
        }
    }
}

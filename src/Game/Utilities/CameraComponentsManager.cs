/*
 * Copies every component of a reference camera, except its Camera and Transform, onto the main
 * camera's GameObject, and can later destroy exactly those copies. The applied flag makes repeated
 * calls harmless: a second Apply adds nothing until Clear has removed the previous copies.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Utilities
{
    public class CameraComponentsManager : MonoBehaviour
    {
        [Required]
        [SerializeField]
        protected Camera referenceCamera;

        [SerializeField]
        protected bool ApplyOnStart;

        private readonly List<Component> appliedComponents = new List<Component>();
        private bool applied = false;

        private void Start()
        {
            if (ApplyOnStart)
            {
                Apply();
            }
        }

        public void Apply()
        {
            if (applied) return;

            var src = referenceCamera.GetComponents<Component>();

            foreach (var c in src)
            {
                var type = c.GetType();
                if (type == typeof(Camera) || type == typeof(Transform)) continue;

                // Camera.main is looked up at each Apply, so the copies go to whichever camera is
                // tagged main at that moment; Clear destroys the tracked copies wherever they are.
                var dst = Camera.main.gameObject.AddComponent(c.GetType()).GetCopyOf<Component>(c);
                appliedComponents.Add(dst);
            }

            applied = true;
        }

        public void Clear()
        {
            if (!applied) return;

            foreach (var c in appliedComponents)
            {
                Destroy(c);
            }

            appliedComponents.Clear();
            applied = false;
        }
    }
}

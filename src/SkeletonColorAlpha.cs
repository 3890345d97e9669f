/*
 * Copies an inspector color onto this object's Spine skeleton at Start and, while updateAlways is
 * set, every frame, in edit mode too. If no skeleton is found at Start, it does nothing.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

[ExecuteAlways]
[RequireComponent(typeof(ISkeletonAnimation))]
public class SkeletonColorAlpha : MonoBehaviour {
    [SerializeField] protected Color color;
    [SerializeField] protected bool updateAlways = true;

    private Skeleton skeleton;

    void Start() {
        skeleton = GetComponent<ISkeletonAnimation>().Skeleton;
        UpdateColor();
    }

    void Update() {
        if (updateAlways)
            UpdateColor();
    }

    void UpdateColor() {
        if (skeleton == null)
            return;

        skeleton.R = color.r;
        skeleton.G = color.g;
        skeleton.B = color.b;
        skeleton.A = color.a;
    }
}

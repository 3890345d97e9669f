/*
 * Every frame, in edit mode too, spreads one 0–1 value across a spline morph's channels, from
 * channel 1 upward.
 */
using Dreamteck.Splines;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(SplineMorph))]
public class MorphAnimator : MonoBehaviour
{
    [SerializeField] [Range(0, 1)] protected float Value;

    SplineMorph morph;

    void Awake()
    {
        morph = GetComponent<SplineMorph>();
    }

    void Update()
    {
        // For example, 4 channels and Value 0.5 give mult 1.5: channel 1 gets weight 1, channel 2
        // gets 0.5 and channel 3 gets 0, while channel 0 is never set.
        var mult = Value * (morph.GetChannelCount() - 1);
        for (var i = 0; i < morph.GetChannelCount() - 1; i++)
        {
            if (i < mult)
            {
                morph.SetWeight(i + 1, Mathf.Clamp(mult - i, 0, 1));
            }
            else
            {
                morph.SetWeight(i + 1, 0);
            }
        }
    }
}

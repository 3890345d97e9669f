/*
 * Declares two parameterless void delegate types in the spline namespace for callbacks.
 */
using UnityEngine;

namespace Dreamteck.Splines
{
    public delegate void EmptySplineHandler();
    public delegate void SplineReachHandler();
}

/*
 * Enumerates three Bezier control-point modes, Free, Aligned and Mirrored, with no logic attached.
 */
using UnityEngine;

public enum BezierControlPointMode
{
	  Free,
	  Aligned,
	  Mirrored
}

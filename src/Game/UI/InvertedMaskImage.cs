/*
 * RawImage that renders with a copy of the base material whose stencil comparison property is
 * overridden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	public class InvertedMaskImage : RawImage
	{
		public override Material materialForRendering
		{
			get
			{
				Material material = Instantiate(base.materialForRendering);
				material.SetInt("_StencilComp", 6);
				return material;
			}
		}
	}
}

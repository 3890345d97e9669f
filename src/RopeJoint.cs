/*
 * Draws a chain between this object and a target. Start creates count bare link transforms and one
 * sprite instance per neighbouring pair. Each Update spaces the links evenly towards the target
 * and stretches one sprite over each pair through ScaleUtils.AlignSpriteToVectors.
 */
using UnityEngine;

public class RopeJoint : MonoBehaviour
{
    [SerializeField] protected Transform target;
    [SerializeField] protected int count;
    /// <summary>
    /// Caps the gap between links; if the target is farther away than maxDistance times (count -
    /// 1), the chain stops short of it.
    /// </summary>
    [SerializeField] protected float maxDistance;
    [HavingComponents(typeof(SpriteRenderer))]
    [SerializeField] protected GameObject chainSprite;
    protected System.Collections.Generic.List<Transform> chain;
    protected System.Collections.Generic.List<SpriteRenderer> sprites;

    void Start()
    {
        // The link transforms are created at the origin; Update places them between this
        // transform and the target.
        chain = new System.Collections.Generic.List<Transform>(count);

        for (int i = 0; i < count; i++)
        {
            chain.Add(new GameObject().transform);
        }

        // Max keeps the capacity at zero or more when count is 0.
        sprites = new System.Collections.Generic.List<SpriteRenderer>(Mathf.Max(chain.Count - 1, 0));
        for (int i = 0; i < chain.Count - 1; i++)
        {
            sprites.Add(Instantiate(chainSprite, transform).GetComponent<SpriteRenderer>());
        }
    }

    void Update()
    {
        // Evenly spaced from this transform toward the target, at most maxDistance apart.
        var step = Vector3.ClampMagnitude((target.position - transform.position) / Mathf.Max(chain.Count - 1, 1), maxDistance);
        // Example: count 5, a target 8 units away and maxDistance 1 give 8 / 4 = 2, clamped to 1,
        // so the links sit at 0 to 4 units and end 4 units short.
        for (int i = 0; i < chain.Count; i++)
        {
            chain[i].position = transform.position + step * i;
        }

        for (int i = 0; i < sprites.Count; i++)
        {
            var center = chain[i].transform.position;
            var other = chain[i + 1].transform.position;

            // An overlap of 0.5 makes each sprite 1.5 times the gap, so neighbouring sprites cover
            // the joints.
            ScaleUtils.AlignSpriteToVectors(sprites[i], center, other, chainSprite.transform.localScale, 0.5f);
        }
    }
}

public static class ScaleUtils
{
    /// <summary> Stretches the sprite between two points</summary>
    public static void AlignSpriteToVectors(SpriteRenderer sprite, Vector3 from, Vector3 to, Vector3 baseScale, float overlap = 0f)
    {
        // The sprite is centred between the points and rotated about z to the direction from from
        // to to.
        sprite.transform.position = (to + from) * 0.5f;
        var diff = to - from;
        var angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg; // To angle
        var length = diff.magnitude * (1f + overlap); // 1 would be exact size

        sprite.transform.eulerAngles = Vector3.forward * angle;

        var initialSpriteSize = sprite.sprite.bounds.size;

        // Tiled sprites keep baseScale and grow their tiled width instead; other sprites are
        // stretched along x by scale.
        if (sprite.drawMode == SpriteDrawMode.Tiled)
        {
            sprite.transform.localScale = baseScale;
            sprite.size = new Vector2(length / baseScale.x, initialSpriteSize.y);
        }
        else
        {
            sprite.transform.localScale = new Vector3(length / initialSpriteSize.x * baseScale.x, baseScale.y, baseScale.z);
        }
    }
}

/*
 * Works out upper and lower offsets from a subject's position for anchoring a balloon. It uses an
 * IBalloonPosition found on the subject or its children first, then the renderer height, then one
 * unit up and one unit down. A null subject gives zeros for both.
 */
using Game.UI;
using UnityEngine;

public class SubjectPosition
{
    public Vector3 Upper { get; private set; }
    public Vector3 Lower { get; private set; }

    public void Update(GameObject subject)
    {
        if (subject == null)
        {
            Upper = Lower = Vector3.zero;
        }
        else
        {
            IBalloonPosition customPosition = subject.GetComponentInChildren<IBalloonPosition>();
            
            if (customPosition != null)
            {
                Upper = customPosition.BalloonUpperPosition;
                Lower = customPosition.BalloonLowerPosition;
            }
            else
            {
                var renderer = subject.GetComponent<Renderer>();

                if (renderer != null)
                {
                    // The upper offset is the renderer's world height and the lower one is the
                    // pivot itself, so a sprite 2 units tall gives Upper (0,2,0).
                    Upper = Vector3.up * renderer.bounds.size.y;
                    Lower = Vector3.zero;
                }
                else
                {
                    Upper = Vector3.up;
                    Lower = Vector3.down;
                }
            }
        }
    }
}

/*
 * Builds a 2D physics rope in Awake. The chain runs head, then count instantiated links joined by
 * HingeJoint2D at spacing distance, then the tail, and the head's DistanceJoint2D caps the total
 * reach. Collisions between rope bodies are disabled. One chainSprite per gap is stretched between
 * neighbouring bodies in Update. FixedUpdate pins the head to headAnchor and drags a kinematic
 * tail toward tailAnchor. If the rope's Length passes distance * count * maxLengthPercent, Break
 * releases the tail and fires onBreak. SetTailAnchor snaps the tail to a new anchor and pulls
 * stretched links after it.
 */
using MimeDex.Extensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Game.Gameplay
{

    public class RopeManager : MonoBehaviour
    {
        [SerializeField][Required] protected Rigidbody2D head;
        [SerializeField][HavingComponents(typeof(HingeJoint2D), typeof(Rigidbody2D))] protected GameObject tail;
        [SerializeField][HavingComponents(typeof(HingeJoint2D), typeof(Rigidbody2D))] protected GameObject chainPrefab;
        [SerializeField][HavingComponents(typeof(SpriteRenderer))] protected GameObject chainSprite;
        [SerializeField] protected Transform headAnchor;
        [SerializeField] protected Transform tailAnchor;
        /// <summary>
        /// Spacing between links in world units, used for the joint anchors, the head's distance
        /// cap and the break threshold.
        /// </summary>
        [SerializeField] protected float distance = 0.3f;
        [SerializeField] protected Vector2 startingOffset = new Vector2(0, -0.1f);
        [SerializeField] protected int count = 10;
        /// <summary>
        /// Multiplier on the rest length: with count 10 and distance 0.3 the rest length is 3, so
        /// the default 2 breaks the rope above 6.
        /// </summary>
        [SerializeField] protected float maxLengthPercent = 2;
        [SerializeField] protected UnityEvent onBreak;
        /// <summary>
        /// Index 0 is the head, 1 to count are the links and the last entry is the tail, so it
        /// holds count + 2 bodies.
        /// </summary>
        protected List<Rigidbody2D> chain;
        protected List<SpriteRenderer> sprites;
        
        void Awake()
        {
            
            chain = new List<Rigidbody2D>(count + 2);
            // The cap is divided by the head's x scale because the joint distance is in its local
            // units; for example, count 10, distance 0.3 and x scale 2 give 1.5.
            head.GetComponent<DistanceJoint2D>().distance = (count * distance) / head.transform.localScale.x;

            chain.Add(head);
            Rigidbody2D link = head, newLink;
            // LINKS
            for (int i = 0; i < count; i++)
            {
                newLink = Instantiate(chainPrefab.gameObject, transform).GetComponent<Rigidbody2D>();
                HingeJoint2D joint = link.GetComponent<HingeJoint2D>();
                // If the previous body has a hinge, that hinge connects forward to the new link at
                // +distance. Otherwise the new link gets its own hinge pointing back at -distance,
                // with auto-configuration off so the anchor set here is kept.
                if (joint)
                {
                    ConfigureJoint(joint, newLink);
                }
                else
                {
                    HingeJoint2D newJoint = newLink.gameObject.AddComponent<HingeJoint2D>();
                    newJoint.autoConfigureConnectedAnchor = false;
                    ConfigureJoint(newJoint, link, -1);
                }
                          
                // Each link starts startingOffset from the previous one, at rest.
                newLink.position = link.position + startingOffset;
                newLink.velocity = Vector2.zero;
                chain.Add(newLink);
                link = newLink;
            }

            // TAIL
            Rigidbody2D rbTail = tail.GetComponent<Rigidbody2D>();
            // The last link's own hinge connects it to the tail.
            ConfigureJoint(link.GetComponent<HingeJoint2D>(), rbTail);
            chain.Add(rbTail);

            // Every pair of rope bodies is ignored once; this needs a Collider2D on every body.
            for (int i = 0; i < chain.Count; i++)
            {
                for (int j = i; j < chain.Count; j++)
                {
                    Physics2D.IgnoreCollision(chain[i].GetComponent<Collider2D>(),
                                              chain[j].GetComponent<Collider2D>());
                }
            }

            // RENDERING
            sprites = new List<SpriteRenderer>(chain.Count - 1);
            // One sprite per gap between consecutive bodies, which is count + 1 sprites.
            for (int i = 0; i < chain.Count - 1; i++)
            {
                sprites.Add(Instantiate(chainSprite, transform).GetComponent<SpriteRenderer>());
            }
        }

        void Update()
        {
            // Aggiorna la posizione della corda
            for (int i = 0; i < sprites.Count; i++)
            {
                Vector3 from = chain[i].transform.position;
                Vector3 to = chain[i + 1].transform.position;
         
                // The prefab sprite's local scale is passed as the reference size for stretching.
                ScaleUtils.AlignSpriteToVectors(sprites[i], from, to, chainSprite.transform.localScale);
            }

        }
        void FixedUpdate()
        {
            // Aggancia la corda alla spalla del personaggio
            if (headAnchor) chain[0].position = headAnchor.transform.position;

            if (tailAnchor)
            {
                Rigidbody2D rbTail = chain[chain.Count - 1];
                rbTail.bodyType = RigidbodyType2D.Kinematic;
                // The tail moves at most 0.1 units toward the anchor per fixed step.
                rbTail.position = Vector2.MoveTowards(rbTail.position, tailAnchor.transform.position, 0.1f);

                if (Length > distance * count * maxLengthPercent)
                {
                    Debug.Log("Overall!");
                    Break(rbTail);
                    return;
                }
            }
        }

        void Break(Rigidbody2D tail)
        {
            // Clearing tailAnchor stops FixedUpdate pulling the tail, so onBreak fires only once
            // until a new anchor is set.
            tail.bodyType = RigidbodyType2D.Dynamic;
            tailAnchor = null;
            onBreak.Invoke();
            Debug.Log("Break!");
        }

        void ConfigureJoint(HingeJoint2D joint, Rigidbody2D connected, float multiplier = 1)
        {
            joint.connectedBody = connected;
            // The anchor is divided by the joint's local scale; for example, distance 0.3, scale
            // (2, 2) and multiplier -1 give (0, -0.15).
            joint.connectedAnchor = new Vector2(0, distance * multiplier) / (Vector2)joint.transform.localScale;
        }
        
        int lastFrameComputed;
        float cachedLength;

        public float Length
        {
            get
            {
                // The sum is computed at most once per frame, however often Length is read.
                if (lastFrameComputed != Time.frameCount)
                {
                    cachedLength = 0;
                    lastFrameComputed = Time.frameCount;
                    for (int i = chain.Count - 1; i >= 1; i--)
                    {
                        // Adds the world distance between each pair of neighbouring bodies, from
                        // tail to head.
                        cachedLength += (chain[i].transform.position - chain[i - 1].transform.position).magnitude;
                    }
                }

                return cachedLength;
            }
        }
        
        public void SetHeadAnchor(Transform headAnchor)
        {
            this.headAnchor = headAnchor;
        }

        public void SetTailAnchor(Transform tailAnchor)
        {
            this.tailAnchor = tailAnchor;
            Rigidbody2D rbTail = chain[chain.Count - 1];
            rbTail.position = tailAnchor.transform.position;
            rbTail.bodyType = RigidbodyType2D.Kinematic;

            Rigidbody2D prev = rbTail;
            // Walking toward the head, each link more than 2 * distance from the body just handled
            // is moved halfway toward it; the walk stops at the first link already within range.
            // For example, with distance 0.3 a gap of 1.0 exceeds 0.6, so the link moves to 0.5
            // away.
            for (int i = chain.Count - 2; i >= 0; i--)
            {
                if ((prev.position - chain[i].position).magnitude > distance * 2)
                {
                    chain[i].position = Vector2.Lerp(prev.position, chain[i].position, 0.5f);
                    prev = chain[i];
                }
                else break;
            }
        }
    }
}

/*
 * Holds a multi-line note shown in the Inspector; it has no runtime behaviour.
 */
using UnityEngine;

namespace Game.Utilities {

    public class Annotation : MonoBehaviour {

        [ TextArea (minLines : 3, maxLines : 1000) ]
        [ SerializeField ]
        protected string Comment;
    }
}

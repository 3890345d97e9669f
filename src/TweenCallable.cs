using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(DOTweenAnimation))]
public class TweenCallable : MonoBehaviour, IEventCallable
{
    protected PolyNavAgent polynavAgent;
    protected DOTweenAnimation dotweenAnimation;

    void Awake()
    {
        polynavAgent = GetComponent<PolyNavAgent>();
        dotweenAnimation = GetComponent<DOTweenAnimation>();
    }

    ///<summary>Dispara a coroutine RunTween com o parâmetro forward para tocar uma animação de transição</summary>
    [EventCallable]
    IEnumerator PlayTween(string id)
    {
        yield return StartCoroutine(RunTween(id));
    }

    ///<summary>Dispara a coroutine RunTween com o parâmetro forward para voltar (animação invertida, do fim para o começo)</summary>
    [EventCallable]
    IEnumerator RewindTween(string id)
    {
        yield return StartCoroutine(RunTween(id, false));
    }

    ///<summary>Coroutine para tocar uma transição, cutscene</summary>
    ///<param name="id">Id da transição</param>
    ///<param name="forward">Define a direção da animação</param>
    IEnumerator RunTween(string id, bool forward = true)
    {
        // The agent is switched off while the tween runs so pathfinding does not fight the tween
        // over the transform; its earlier enabled state is restored afterward.
        var polynavAgentState = false;

        if (polynavAgent != null)
        {
            polynavAgentState = polynavAgent.enabled;
            polynavAgent.enabled = false;

            // Waits one frame so the disabled agent stops moving the transform before the tween
            // starts.
            yield return null;
        }

        foreach (var anim in dotweenAnimation.GetTweens())
        {
            if (anim == null || anim.stringId != id)
            {
                continue;
            }

            if (forward)
            {
                Debug.Log("Playing animation {0}".FormatWith(id));
                anim.Restart();
            }
            else
            {
                Debug.Log("Rewind animation {0}".FormatWith(id));
                anim.PlayBackwards();
            }

            yield return anim.WaitForCompletion();

            // Only the first tween with a matching id plays; an id with no match finishes straight
            // away.
            break;
        }

        if (polynavAgent != null)
        {
            // The agent comes back on one frame after the tween so it starts from the final
            // position.
            yield return null;
            polynavAgent.enabled = polynavAgentState;
        }
    }
}

/*
 * Sets global 2D gravity and solver iteration counts in Awake after saving the existing values,
 * and puts those values back in OnDestroy. The scene's settings therefore last only while this
 * component exists. Physics2D settings are global, so they affect every 2D body in play.
 */
using UnityEngine;

public class Physics2DSettings : MonoBehaviour
{
    [SerializeField]
    protected Vector2 gravity = new Vector2(0, -9.8f);

    [SerializeField]
    protected int positionIterations = 4;

    [SerializeField]
    protected int velocityIterations = 8;

    int oldPositionIterations;
    int oldVelocityIterations;
    Vector2 oldGravity;

    private void Awake()
    {
        oldGravity = Physics2D.gravity;
        oldPositionIterations = Physics2D.positionIterations;
        oldVelocityIterations = Physics2D.velocityIterations;

        Physics2D.positionIterations = positionIterations;
        Physics2D.velocityIterations = velocityIterations;
        Physics2D.gravity = gravity;
    }

    private void OnDestroy()
    {
        Physics2D.velocityIterations = oldVelocityIterations;
        Physics2D.positionIterations = oldPositionIterations;
        Physics2D.gravity = oldGravity;
    }
}

/*
 * Walks the hero straight toward a target until StopMove. It moves the transform rather than the
 * rigidbody, because MyCharacter.SetWeapon zeroes the velocity every physics step. isLeft tells
 * whether the target lies to the left.
 */
using UnityEngine;

public class MoveToTarget : MonoBehaviour
{
    public float Speed = 3f;
    public bool isMoving;
    public bool isLeft;

    private Transform target;
    private Transform myT;

    void Awake()
    {
        myT = transform;
    }

    public void MoveTo(Transform Target)
    {
        target = Target;
        isMoving = true;
    }

    public void StopMove()
    {
        isMoving = false;
    }

    void FixedUpdate()
    {
        if (!isMoving)
        {
            return;
        }
        Vector2 dir = target.position - myT.position;
        isLeft = dir.x < 0;
        float step = Mathf.Min(Speed * Time.deltaTime, dir.magnitude);
        myT.position += (Vector3)(dir.normalized * step);
    }
}

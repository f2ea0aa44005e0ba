/*
 * Moves a pet after the character's animated transform in FixedUpdate. While MC.isLifting the body
 * is kinematic and snapped just under the character each step until within 0.3 units; after that
 * it is parented to that transform and rides along. Otherwise it is dynamic and unparented, driven
 * by velocity toward the character once past a per-pet distance, and flipped to face it. Reset
 * rolls speed and offset on enable and on each NextFloor event.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pets : MonoBehaviour
{

    MyCharacter MC;

    Transform myT;
    Transform MCT;

    public Animator Anim;

    public Transform body;
    Rigidbody2D rigid;
    UnityEngine.Events.UnityAction nextF;
    private void Awake()
    {
        rigid = GetComponent<Rigidbody2D>();

        MC = FindObjectOfType<MyCharacter>();
        myT = transform;

        MCT = MC.Anim.transform;

        nextF = new UnityEngine.Events.UnityAction(Reset);

    }
    private void OnEnable()
    {
        mypos.x = mctpos.x + ranX;
        mypos.y = mctpos.y - 0.08f;
        mypos.z = mypos.y;
        myT.position = mypos;
        Anim.SetBool("isMove", false);
        Reset();

        EventManager.StartListening(MyEvent.NextFloor, nextF);
    }

    private void OnDisable()
    {
        EventManager.StopListening(MyEvent.NextFloor, nextF);
    }

    private void Reset()
    {
        speed = Random.Range(6f, 8f);
        ranX = Random.Range(0f, 0.05f);
    }

    float dis;
    Vector3 mypos;
    Vector3 mctpos;
    private bool isdone;
    private float speed;
    private float ranX;
    private Vector3 leftVec = new Vector3(1f, 1f, 1f);
    private Vector3 rightVec = new Vector3(-1f, 1f, 1f);
    private void FixedUpdate()
    {
        mctpos = MCT.position;
        mypos = myT.position;
        dis = Vector2.Distance(mypos, mctpos);

        if (MC.isLifting)
        {
            // Kinematic so physics does not act against the direct position writes below.
            rigid.bodyType = RigidbodyType2D.Kinematic;
            if (!isdone)
            {
                mypos.x = mctpos.x + ranX;
                mypos.y = mctpos.y - 0.08f;
                mypos.z = mypos.y;
                myT.position = mypos;
                Anim.SetBool("isMove", true);

                if (dis < 0.3f)
                {
                    isdone = true;
                }
            }
            else
            {
                myT.SetParent(MCT);
                Anim.SetBool("isMove", false);
            }
        }
        else
        {
            rigid.bodyType = RigidbodyType2D.Dynamic;
            // Clearing isdone means the next lift snaps and parents the pet again.
            myT.SetParent(null);
            isdone = false;

            // Follow distance runs from 1.5 to 2.0 as ranX goes from 0 to 0.05; ranX 0.03 gives
            // 1.8.
            if (dis > 1.5f + ranX * 10)
            {
                Anim.SetBool("isMove", true);
                if (dis > 10f)
                {
                    // Past 10 units the position written at the end of the step is the
                    // character's, so the pet jumps to it.
                    mypos = mctpos;
                }

                Vector2 v = MCT.position - myT.position;
                float vel = speed;

                if (dis < 1f)
                    vel = 1f;

                rigid.velocity = v.normalized * vel;
            }
            else
            {
                Anim.SetBool("isMove", false);
                rigid.velocity = Vector2.zero;
            }

            if (myT.position.x > MCT.position.x)
            {
                body.localScale = leftVec;
            }
            else
            {
                body.localScale = rightVec;
            }
            mypos.z = mypos.y;
            myT.position = mypos;
        }

    }
}

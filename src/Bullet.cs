/*
 * Monster projectile. It loads the map's arrow sprite on enable, and on its first qualifying
 * trigger it stops, hits the player once or just halts on layer 13, then disables itself half a
 * second later.
 */
using UnityEngine;
using MEC;
using EZObjectPools;
public class Bullet : MonoBehaviour
{
    Rigidbody2D rigid;
    /// <summary>
    /// Guards against more than one hit per flight; it is reset on enable so a reused bullet can
    /// hit again.
    /// </summary>
    bool isdone;
    MyCharacter MC;
    public SpriteRenderer arrow;
    GameManager GM;
    private void Awake()
    {
        GM = GameManager.Instance;
        rigid = GetComponent<Rigidbody2D>();
        MC = FindObjectOfType<MyCharacter>();
    }
    private void OnEnable()
    {
        isdone = false;
        arrow.sprite = MC.monArrows[GM.MapType];
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!isdone)
        {
            if (other.gameObject.CompareTag("Player"))
            {
                isdone = true;
                rigid.velocity = Vector3.zero;
                // Player damage per arrow is fixed at 1 here.
                MC.Hit(1);
                Invoke("Off", 0.5f);
            }
            else if (other.gameObject.layer.Equals(13))
            {
                isdone = true;
                rigid.velocity = Vector3.zero;
                Invoke("Off", 0.5f);
            }
        }
    }
    void Off()
    {
        gameObject.SetActive(false);
    }
}

/*
 * Breakable scene object that pays out once when hit by a collider tagged Weapon or Skill. It
 * spawns coins and experience at its position, shows a coin HUD number, hides its sprite and turns
 * on Fx. OnEnable restores the unhit state so the object can be shown again.
 */
using UnityEngine;

public class Object_Item : MonoBehaviour
{
    GetCoin getCoin;
    GetExp getExp;
    Transform myT;

    public GameObject Fx;

    private bool isdone;

    SpriteRenderer img;
    GameManager GM;

    HUDGen HG;
    private void Awake()
    {
        myT = transform;
        GM = GameManager.Instance;

        getCoin = FindObjectOfType<GetCoin>();
        getExp = FindObjectOfType<GetExp>();
        img = GetComponent<SpriteRenderer>();
        HG = FindObjectOfType<HUDGen>();
    }


    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Weapon") || other.CompareTag("Skill"))
            Hit();
    }

    private void OnEnable()
    {
        Fx.SetActive(false);
        isdone = false;
        img.enabled = true;

        mypos = myT.position;
        // Keeps depth tied to height: an object at y 2 gets z 1.55.
        mypos.z = mypos.y - 0.45f;
        myT.position = mypos;
    }
    private Vector3 mypos;

    public void Hit()
    {
        if (!isdone)
        {
            isdone = true;

            // Integer Random.Range excludes the max, so this spawns 5 to 9 coins and 2 to 4 exp
            // pieces.
            getCoin.GenCoin(myT.position, Random.Range(5, 10), GM.MonCoin);
            getExp.GenExp(myT.position, Random.Range(2, 5), GM.Floor);
            HG.GenHUD(GM.MonCoin, myT.position, HudType.COIN);
            img.enabled = false;
            Fx.SetActive(true);
        }
    }
}

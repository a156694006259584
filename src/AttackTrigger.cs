/*
 * Moves a fired attack along its right axis each frame and, on trigger contact, hurts an enemy if
 * it belongs to the player or the player otherwise.
 */
using UnityEngine;

public enum BuffType
{
    ink,
    posion
}

//子弹与攻击判定
public class AttackTrigger : MonoBehaviour
{
    public float dmg;
    public bool isPlayer = true;
    public bool isMagic;
    public float hitback;
    public float defenseIgnore;
    public float dmgRate;
    public bool hasBuff;
    public BuffType buffType;
    public float buffTime;
    public float Speed = 10f;
    private bool isFire;
    private bool isHit;

    public void Fire()
    {
        isFire = true;
        // An attack that hits nothing is gone after a few seconds.
        Destroy(transform.root.gameObject, 5f);
    }

    public void FireOnPos(Vector3 pos)
    {
        transform.position = pos;
    }

    private void Update()
    {
        if (isFire)
        {
            // At Speed 15 and 1/30 s a frame, a bullet moves 0.5 units each frame.
            transform.position += transform.right * Speed * Time.deltaTime;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Stops a second contact in the same frame from hitting again before the root is
        // destroyed.
        if (isHit)
        {
            return;
        }
        if (isPlayer)
        {
            var e = collision.gameObject.GetComponent<Enemy>();
            if (e == null || e.isDead)
            {
                return;
            }
            e.Hit(dmg, isMagic, hitback, defenseIgnore, dmgRate);
            if (hasBuff)
            {
                e.Buff(buffType, buffTime);
            }
        }
        else
        {
            var p = collision.gameObject.GetComponent<Player>();
            if (p == null)
            {
                return;
            }
            // The cast truncates, so 4.7 damage hurts the player by 4.
            p.Hurt((int)dmg);
        }
        // A fired attack goes with its whole prefab after its first hit; a held or placed one stays.
        if (isFire)
        {
            isHit = true;
            Destroy(transform.root.gameObject);
        }
    }
}

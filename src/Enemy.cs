/*
 * Makes an enemy that chases the player every frame, heading for a randomly jittered point near
 * them, and attacks once it is within AttackRange and AttackTimer has passed AttackInterval. After
 * a short wind-up, a melee enemy hurts the player directly and a ranged enemy fires a bullet aimed
 * at them. Hit turns incoming damage into Hp loss using the enemy's defenses and the player's
 * attribute bonuses. Each hit also cancels a pending wind-up, flashes the sprite and briefly
 * stiffens the enemy. Die rolls loot, awards score and removes the object. isDead then stops
 * Update, Hit and new attacks.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public bool Flip;
    public bool isUpgrade;
    public EnemyType Type;

    public int MeleeDmg = 1;

    public float MoveSpeed = 5f;
    public float SpeedMod = 1f;
    public float point = 10f;
    public float Defense;
    public float MagicDefense;
    public float AttackRange = 1f;
    public float AttackInterval = 2f;
    public float Hp = 1f;
    private Animator Animator;
    private SpriteRenderer SpriteRenderer;
    public GameObject BulletPrefab;
    public Transform Sp;
    private GameObject player;
    private float HpMax;
    /// <summary>
    /// Seconds since the last attack began. It only grows while the enemy is not stiff and is reset
    /// to zero when an attack starts.
    /// </summary>
    private float AttackTimer;
    private Coroutine Attco;
    private bool isStiff;
    public GameObject DieEffect;
    public GameObject HurtEffect;
    public bool isDead;

    private void Start()
    {
        // Score value and max HP both come from the inspector Hp, so any value set on point is
        // replaced. AddEnemey scales Hp before Start runs, so HpMax and point take the scaled
        // value.
        point = Hp; HpMax = Hp;
        SpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        Animator = GetComponent<Animator>();
        player = GameObject.FindWithTag("Player");
    }

    private void Attack()
    {
        // Only an attack that is due is started and kept, so that Hit can cancel its wind-up.
        if (AttackTimer > AttackInterval) Attco = StartCoroutine(AttCo());
    }

    /// <summary>
    /// The bullet is parented to Sp only to take its position and rotation, then detached so it
    /// flies in world space. It is then turned about z to face the player; a player straight above
    /// gives 90 degrees.
    /// </summary>
    private void Bullet()
    {
        var go = Instantiate(BulletPrefab);
        go.transform.SetParent(Sp);
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        go.transform.SetParent(null);
        var delta = player.transform.position - transform.position;
        float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
        go.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        var at = go.GetComponentInChildren<AttackTrigger>();
        at.isPlayer = false;
        at.Fire();
    }

    private IEnumerator AttCo()
    {
        // StartCoroutine runs this block up to the first yield at once, so AttackTimer is zeroed
        // inside Attack, and the next frame does not start a second attack.
        if (Vector3.Distance(player.transform.position, transform.position) < AttackRange && AttackTimer > AttackInterval && !isDead)
        {
            Animator.SetTrigger("Attack");
            AttackTimer = 0f;
            // The wind-up lasts about a sixth of a second. If Hit stops the coroutine here, no
            // damage is dealt, but the timer was already reset, so the full interval must pass
            // again.
            yield return new WaitForSeconds(0.166666667f);
            switch (Type)
            {
                case EnemyType.Melee:
                    player.GetComponent<Player>().Hurt(MeleeDmg);
                    Debug.Log(name + " Hit Player");
                    break;

                case EnemyType.Range:
                    Bullet();
                    break;

                default:
                    break;
            }
        }
    }

    private void Update()
    {
        if (isDead)
        {
            return;
        }
        if (!isStiff)
        {
            AttackTimer += Time.deltaTime;
        }
        if (Vector3.Distance(player.transform.position, transform.position) < AttackRange)
        {
            Attack();
        }
        else
        {
            float speed = MoveSpeed * SpeedMod * SpeedRate;
            // A new random offset of up to 3 units in x and y is drawn each frame, so the path
            // wobbles. Speed stacks: 5 × 0.2 while stiff × 0.5 under ink gives 0.5 units per
            // second.
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(player.transform.position.x + Random.Range(-3f, 3f), player.transform.position.y + Random.Range(-3f, 3f), transform.position.z), speed * Time.deltaTime);
        }
        // A negative x scale mirrors the enemy to face a player on its left.
        Flip = (player.transform.position.x < transform.position.x);
        if (Flip)
        {
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    private Coroutine HitC;

    private IEnumerator HitColor()
    {
        SpriteRenderer.color = Color.red;

        // The red tint lasts only until the end of the current frame.
        yield return new WaitForEndOfFrame();

        SpriteRenderer.color = DefaultColor;
    }

    /// <summary>
    /// This is the colour restored after a hit flash; Buff changes it to mark ink or poison.
    /// </summary>
    private Color DefaultColor = Color.white;
    private float SpeedRate = 1f;

    public void Buff(BuffType buffType, float time)
    {
        switch (buffType)
        {
            case BuffType.ink:
                DefaultColor = Color.gray;
                SpriteRenderer.color = DefaultColor;
                SpeedRate = 0.5f;
                break;

            case BuffType.posion:
                DefaultColor = Color.green;
                SpriteRenderer.color = DefaultColor;
                // Hot(10, 3, 1) hits at 0, 1 and 2 seconds and then stops at count 3, giving three
                // magic hits of 10 base damage each.
                StartCoroutine(Hot(10,3, 1f, true));
                break;
        }
    }

    private IEnumerator Hot(float dmg,float time, float interval, bool isMagic)
    {
        float count = 0;
        while (count < time)
        {
            Hit(dmg, isMagic);
            yield return new WaitForSeconds(interval);
            count += interval;
        }
    }

    public void Hit(float dmg, bool isMagic = false,float hitback = 0f,float defenseIgnore = 0f, float dmgRate = 0f)
    {
        if (isDead)
        {
            return;
        }

        if(Attco != null)
        StopCoroutine(Attco);
        // Magic damage is scaled by 1 − MagicDefense/100, clamped to 0–1, so 30 gives 70%.
        // Physical damage subtracts Defense less defenseIgnore, but never drops below a quarter of
        // dmg. For example, dmg 10, Defense 12 and ignore 4 give 10 − 8 = 2, which is raised to
        // 2.5.
        float dmgMod = isMagic ? dmg * Mathf.Clamp(1 - (MagicDefense / 100),0f, 1f) : Mathf.Max(dmg * 0.25f, dmg - Mathf.Max(Defense - defenseIgnore, 0));

        dmgMod *= (dmgRate + 1);
        // This local hides the field; the knockback below reaches the field through this.player.
        var player = Player.Instance;
        if (isMagic)
        {
            dmgMod *= (1f + player.AttrSatus[Attr.MagAtt]);
        }
        else
        {
            dmgMod *= (1f + player.AttrSatus[Attr.PhyAtt]);
        }

        // The melee or ranged bonus follows the player's config, not this enemy's Type.
        if (player.Config.isMelee)
        {
            dmgMod *= (1f + player.AttrSatus[Attr.MeleeAtt]);
        }
        else
        {
            dmgMod *= (1f + player.AttrSatus[Attr.RangeAtt]);
        }

        PiaoZi.instance.DMG(dmgMod, transform.position + Vector3.up, isMagic);

        Hp -= dmgMod;
        // Die sets isDead, but the rest of this hit still runs. Later hits return at the top.
        if (Hp <= 0)
        {
            Die();
        }
        var ho = Instantiate(HurtEffect);
        ho.transform.position = transform.position;
        Destroy(ho, 2f);
        // Every hit starts its own StiffCD. When hits overlap, the earliest one to finish restores
        // speed and the timer.
        StartCoroutine(StiffCD());

        if(HitC != null)
        {
            StopCoroutine(HitC);
            SpriteRenderer.color = Color.white;
        }
        HitC = StartCoroutine(HitColor());
        if (hitback > 0f)
        {
            // Knockback pushes along the player-to-enemy direction by hitback units over 0.1 s.
            transform.DOMove(transform.position + (-this.player.transform.position + transform.position).normalized * hitback, 0.1f);
        }
    }

    private IEnumerator StiffCD()
    {
        isStiff = true;
        SpeedMod = 0.2f;
        Animator.SetTrigger("Hit");
        yield return new WaitForSeconds(1f);
        SpeedMod = 1f;
        isStiff = false;
    }

    private void Loot(string LootName)
    {
        var go = Instantiate(Resources.Load<GameObject>("Loot/" + LootName));
        go.transform.position = transform.position;
    }

    public void Die()
    {
        Debug.Log(string.Format("LootRate:{0}", Mathf.Min(0.9f, HpMax / 600f * 0.8f)));
        // The drop chance is min(0.9, HpMax/600 × 0.8). HpMax 300 gives 0.4, and 675 or more
        // reaches the 0.9 cap.
        if (Random.Range(0f, 1f) < Mathf.Min(0.9f, HpMax / 600f * 0.8f))
        {
            var dif = PlayerPrefs.GetFloat("Diffculty", 0);
            // The second roll passes with chance 0.1 + 1 − dif/5, which is certain at difficulty 0
            // and 0.1 at difficulty 5. Then 25% of drops are heals and 75% ammo.
            if (Random.Range(0f, 1f) < 0.1f + (1 - dif / 5f))
            {
                if (Random.Range(0f, 1f) < 0.25f)
                {
                    Loot("Heal");
                }
                else
                {
                    Loot("Ammo");
                }
            }
        }

        Animator.SetTrigger("Die");
        var go = Instantiate(DieEffect);
        go.transform.position = transform.position;
        Destroy(go, 2f);
        // point equals the starting Hp, as set in Start.
        player.GetComponent<Player>().Score(point);
        SpriteRenderer.DOFade(0f, 2f);
        SpriteRenderer.DOColor(Color.black, 1f);
        isDead = true;
        Destroy(gameObject, 0.5f);
    }

    public enum EnemyType
    {
        Melee,
        Range
    }
}

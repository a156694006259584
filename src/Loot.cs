/*
 * Makes a pickup that reacts only to the player. Ammo adds 0.25 MP and heal adds 0.25 HP to every
 * agent the player owns, shows an effect, and then removes the pickup.
 */
using UnityEngine;

public class Loot : MonoBehaviour
{
    public bool isAmmo;
    public bool isHeal;
    public GameObject DieEffect;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Player>() != null)
        {
            if (isAmmo)
            {
                var p = collision.gameObject.GetComponent<Player>();
                foreach (var pp in p.OwnAgent)
                {
                    // Each owned agent's status is looked up in StatusSave by key.
                    p.StatusSave[pp].AddMP(0.25f);
                }
                Utils.AddEffect("AddAmmo", p.transform, 5f);
                // If both flags are set, both branches run and Die is called twice.
                Die();
            }

            if (isHeal)
            {
                var p = collision.gameObject.GetComponent<Player>();
                foreach (var pp in p.OwnAgent)
                {
                    p.StatusSave[pp].AddHP(0.25f);
                }
                Utils.AddEffect("Heal", p.transform, 5f);
                Die();
            }
        }
    }

    public void Die()
    {
        var go = Instantiate(DieEffect);
        go.transform.position = transform.position;
        Destroy(go, 1f);
        // The short delay lets the death effect spawn before the pickup disappears.
        Destroy(gameObject, 0.1f);
    }
}

/*
 * Drives the player character each frame: reads joystick input, finds the nearest NPC, shows a
 * hint and forwards a Fire1 press when that NPC is in range, flips the sprites toward horizontal
 * movement and sets velocity. It also swaps the persistent music player's track and plays a
 * one-second drink pose that hides an NPC's model.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Doctor : MonoBehaviour
{
    public List<NPC> NPCS = new();
    public List<string> BGMNames = new();
    public Sprite drinkSprite;
    public Sprite defaultSprite;
    public float MoveSpeed = 4;
    public float NPCRange = 2;
    public AudioSource BGMPlayer;
    public NPC currentNPC;
    public GameObject JoyStick;
    public GameObject EHint;
    private float V;
    private float H;

    private void InputHandler()
    {
        V = ETCInput.GetAxis("Vertical");
        H = ETCInput.GetAxis("Horizontal");
        F1 = ETCInput.GetButtonDown("Fire1");
    }

    public bool Flip;
    public SpriteRenderer Leg1, Leg2, body;

    private bool F1;
    private Animator Animator;
    private Rigidbody2D Rigidbody2D;
    private Vector3 dir;

    private void Awake()
    {
        Time.timeScale = 1;
        BGMPlayer = GameObject.Find("BGM").GetComponent<AudioSource>();
    }

    // Start is called before the first frame update
    private void Start()
    {
        // Rebuilds the list from every NPC in the scene so the nearest-NPC search covers them all.
        NPCS.Clear();
        foreach (var x in FindObjectsOfType<NPC>())
        {
            NPCS.Add(x);
        }
        Animator = GetComponentInChildren<Animator>();
        Rigidbody2D = GetComponentInChildren<Rigidbody2D>();

        JoyStick.SetActive(false);
        JoyStick.SetActive(true);
    }

    public void ChangeBGM()
    {
        // Saving the pick lets the music player start the same track when it next wakes.
        var bgm = BGMNames[Random.Range(0, BGMNames.Count)];
        PlayerPrefs.SetString("BGM", bgm);
        BGMPlayer.clip = Resources.Load<AudioClip>("BGM/" + bgm);
        BGMPlayer.Play();
    }

    public void Drink(NPC npc)
    {
        StartCoroutine(DrinkCo(npc));
    }

    private IEnumerator DrinkCo(NPC npc)
    {
        npc.model.color = new Color(1, 1, 1, 0);
        npc.model.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
        body.sprite = drinkSprite;
        yield return new WaitForSeconds(1f);
        body.sprite = defaultSprite;
        npc.model.color = new Color(1, 1, 1, 1);
        npc.model.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
    }

    // Update is called once per frame
    private void Update()
    {
        InputHandler();

        //和最近的NPC触发
        var min = 99999f;
        // With no NPCs, min stays 99999, so the hint hides and currentNPC keeps its previous
        // value.
        foreach (var npc in NPCS)
        {
            var d = Vector3.Distance(transform.position, npc.transform.position);
            if (d < min)
            {
                min = d;
                currentNPC = npc;
            }
        }

        if (min < NPCRange)
        {
            EHint.SetActive(true);
            if (F1)
            {
                currentNPC.E();
            }
        }
        else
        {
            EHint.SetActive(false);
        }

        if (Mathf.Abs(H) > 0.1f)
        {
            // Facing changes only past a 0.1 dead zone, so releasing the stick keeps the last
            // direction.
            Flip = H <= 0;
        }
        body.flipX = Flip;
        Leg1.flipX = Flip;
        Leg2.flipX = Flip;

        dir = new Vector2(H, V);
        // Full-speed right (magnitude 1) gives 1, full-speed left gives 0, standing still gives
        // 0.5.
        Animator.SetFloat("Speed", ((dir.magnitude * (Flip ? -1 : 1))) / 2f + 0.5f);

        if (dir.magnitude > 0.1f)
        {
            dir *= MoveSpeed;
            // Diagonal input (1,1) scaled by 4 is about 5.66 long and is cut back to 4.
            dir = Vector2.ClampMagnitude(dir, MoveSpeed);
            Rigidbody2D.velocity = dir;
        }
    }
}

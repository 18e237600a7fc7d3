using UnityEngine;
using System;

public class OpenDoorAnimated : MonoBehaviour
{

    private Animation anim;

    /// <summary>
    /// Shared by all animated doors. Unseeded, so it is seeded from the system clock.
    /// </summary>
    private static System.Random r = new System.Random();

    private bool open = false;

    bool locked = true;
    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animation>();
        locked = gameObject.transform.Find("lock") != null;
        // About 70% of doors that have a lock child start unlocked.
        if (r.Next(1000) > 300 && locked)
        {
            locked = false;
            Destroy(gameObject.transform.Find("lock").gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnTriggerEnter(Collider other)
    {
        // A locked door takes a key, as OpenDoor does. The open flag keeps repeated trigger events
        // from replaying the same clip.
        PlayerInventory pi = GameObject.Find("Player").GetComponent<PlayerInventory>();
        if (locked && pi.keys > 0)
        {
            pi.keys--;
            locked = false;
            Destroy(gameObject.transform.Find("lock").gameObject);
        }
        if (!open && !locked)
        {
            anim.Play("Open");
            open = !open;
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (open)
        {
            anim.Play("Close");
            open = !open;
        }
    }
}

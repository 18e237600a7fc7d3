/*
 * Slides a door up by 2.4 units while something stays inside its trigger and back down when it
 * leaves, easing toward the current target each frame. A door counts as locked only if it has a
 * child named lock. At start, each such door loses its lock when a roll from 0 to 999 exceeds 300,
 * which happens about seven times in ten. Otherwise, entering the trigger spends one of the
 * player's keys to unlock it.
 */
using UnityEngine;
using System;

public class OpenDoor : MonoBehaviour
{
    private static System.Random r = new System.Random(DateTime.Now.Millisecond);

    private Vector3 target;
    private Vector3 down, up;

    bool doorOpen = false, doorClose = false;

    bool locked = true;
    void Start()
    {
        down = gameObject.transform.position;
        up = down + new Vector3(0, 2.4f, 0);
        // Only a door with a lock child is locked.
        locked = gameObject.transform.Find("lock") != null;
        if(r.Next(1000) > 300 && locked)
        {
            locked = false;
            Destroy(gameObject.transform.Find("lock").gameObject);
        }
    }
    void Update()
    {
        // While locked the door never moves, even though OnTriggerEnter still sets the open flag
        // and target.
        if (!locked)
        {
            if (doorOpen)
                gameObject.transform.position = Vector3.Slerp(gameObject.transform.position, target, 0.026f);
            else if (doorClose)
                gameObject.transform.position = Vector3.Slerp(gameObject.transform.position, target, 0.026f);
        }
    }
    void OnTriggerEnter(Collider col)
    {
        PlayerInventory pi = GameObject.Find("Player").GetComponent<PlayerInventory>();
        if(locked && pi.keys > 0)
        {
            pi.keys--;
            locked = false;
            Destroy(gameObject.transform.Find("lock").gameObject);
        }
        doorOpen = true;
        doorClose = false; target = up;
    }
    void OnTriggerExit(Collider col)
    {
        doorOpen = false;
        doorClose = true; target = down;
    }

}

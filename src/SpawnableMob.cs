/*
 * Drives a NavMeshAgent after a target object. Spawn must run first: it resets the start timer,
 * may pick a random start delay, snaps the agent onto the nav mesh, finds the target by name and
 * records its position. Once the delay has passed, Update runs a chase check every followdelay
 * milliseconds. Each check casts a ray for sight of the target, heads for the last seen position,
 * and wanders to a random point once close without sight. A coroutine measures per-frame velocity.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// An order of 100 runs this script's callbacks after scripts with the default order of zero.
/// </summary>
[DefaultExecutionOrder(100)]
public class SpawnableMob : MonoBehaviour
{
    [SerializeField]
    public GameObject toFollow;
    
    private Vector3 lastKnownPos;
    [SerializeField]
    public string followName;

    /// <summary>
    /// Milliseconds, because Update adds deltaTime times 1000 to the timer.
    /// </summary>
    public float followdelay = 1000.0f;

    public float lineOfSight = 12f;

    private RaycastHit currentRayCast;

    private float followtimer = 0f;
    private static System.Random rand = new System.Random(DateTime.Now.Millisecond);

    private Vector3 velocity;
    private Vector3 lastPos;


    /// <summary>
    /// Compared with a millisecond timer, so the default of 1 starts on almost the first frame.
    /// </summary>
    public float startDelay = 1;
    public bool randomDelay= false;
    public int maxDelay = 1;
    float startTimer = 0;
    bool started = false;
    public void Spawn()
    {
        startTimer = 0;
        started = false;
        if(randomDelay)
        {
            // The upper bound of Next is exclusive, so with maxDelay 1 the delay is always 0.
            startDelay = rand.Next(0,maxDelay);
        }
        gameObject.GetComponent<NavMeshAgent>().Warp(transform.position);
        NavMeshHit hit;
        if (NavMesh.SamplePosition(transform.position, out hit, 3f, NavMesh.AllAreas))
        {
            gameObject.GetComponent<NavMeshAgent>().Warp(hit.position);
            gameObject.GetComponent<NavMeshAgent>().enabled = true;
            Debug.Log("Navmesh Found");
        }
        if (toFollow == null)
        {
            toFollow = GameObject.Find(followName);
        }
        // Needs toFollow assigned or an object named followName in the scene, or this dereference
        // throws.
        lastKnownPos = toFollow.transform.position;

        StartCoroutine(CalcVelocity());
    }
    public void Update()
    {
        if (!started)
        {
            startTimer += Time.deltaTime * 1000;
            if (startTimer >= startDelay)
            {                
                started = true;
            }
        }
        try
        {
            if (gameObject.GetComponent<NavMeshAgent>().enabled == false)
            {
                gameObject.GetComponent<NavMeshAgent>().enabled = true;

            }
        }
        catch (Exception)
        {
        }
        if (started)
        {
            // With followdelay 1000 at 60 frames per second, this check runs about once every 60
            // frames.
            if ((followtimer += Time.deltaTime * 1000) >= followdelay)
            {
                followtimer = 0;

                try
                {
                    // Only a hit on the target itself counts as a sighting; anything in between
                    // leaves lastKnownPos unchanged.
                    if (Physics.Raycast(new Ray(gameObject.transform.position, (toFollow.transform.position - gameObject.transform.position).normalized), out currentRayCast, lineOfSight) &&
                        currentRayCast.collider.gameObject.name == followName)
                    {
                        lastKnownPos = currentRayCast.collider.gameObject.transform.position;
                    }

                    if (Vector3.Distance(gameObject.transform.position, lastKnownPos) >= 3f)
                    {
                        gameObject.GetComponent<NavMeshAgent>().SetDestination(lastKnownPos);
                    }
                    else if (currentRayCast.collider.gameObject.name != followName)
                    {
                        lastKnownPos = new Vector3(rand.Next(-100, 100), rand.Next(-20, 20), rand.Next(-100, 100));
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }

    /// <summary>
    /// Records the position at frame start, then divides the movement up to the end of that frame
    /// by its deltaTime.
    /// </summary>
    IEnumerator CalcVelocity()
    {
        while (Application.isPlaying)
        {
            // Position at frame start
            lastPos = transform.position;

            // Wait till it the end of the frame
            yield return new WaitForEndOfFrame();

            // Calculate velocity: Velocity = DeltaPosition / DeltaTime
            velocity = (transform.position - lastPos) / Time.deltaTime;
        }
    }
}

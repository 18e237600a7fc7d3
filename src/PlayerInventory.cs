/*
 * Burns one unit of lamp oil every two seconds and weakens the lamp's light as oil falls. At zero
 * oil, a spare tank refills it to 100. Once no tanks are left, the lamp is switched off.
 */
using UnityEngine;

public class PlayerInventory : MonoBehaviour
{
    public int keys = 4;
    public int coins = 0;

    public int oil = 100;
    public int oiltanks = 1;

    private int oildelay = 2;
    private float oiltime;


    public Light lamp;
    // Use this for initialization
    void Start()
    {
        keys = 4;
        coins = 0;
        UpdateLight();
    }

    // Update is called once per frame
    void Update()
    {
        if ((oiltime += Time.deltaTime) >= oildelay)
        {
            oil--;
            oiltime = 0f;
            UpdateLight();
        }
        if (oil <= 0)
        {
            // With the default single tank, the first empty lamp refills and the second turns the
            // lamp off.
            if ((oiltanks -= 1) < 0)
            {
                oiltanks = 0;
                lamp.enabled = false;
                oil = 0;
                UpdateLight();
            }
            else
            {
                oil = 100;
                UpdateLight();
            }
        }
    }
    void UpdateLight()
    {
        // At 100 oil this gives intensity 0.9 and range 25; at 0 oil it gives 0.5 and 20.
        lamp.intensity = 0.5f + 0.004f * oil;
        lamp.range = 20f + 0.05f * oil;
    }
}

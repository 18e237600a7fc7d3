/*
 * Makes a light jitter: every flickdelay seconds it nudges the intensity by a random step, then
 * clamps it to within maxChange of the intensity read in Start.
 */
using UnityEngine;
using System;

public class LightFlicker : MonoBehaviour {
	
	public Light light;
	public float intensity = 0f;
	
	private static System.Random rand = new System.Random(DateTime.Now.Millisecond);
	
	public int max;
	
	public float maxChange;
	private float flicktimer = 0;
	public float flickdelay = 0;
	
	private Vector3 start = Vector3.zero;
	
	private float defaultIntensity;
	
	// Use this for initialization
	void Start () {
		start = light.transform.position;
		
		defaultIntensity = light.intensity;
	}
	
	// Update is called once per frame
	void Update () {			
		if((flicktimer += Time.deltaTime) >= flickdelay)
		{
			flicktimer = 0;
			// Draws an integer in -max..max and scales it by intensity/100. For example, max 5 and
			// intensity 2 give steps from -0.1 to 0.1.
			float input = rand.Next(max * 2 + 1) - max;
			
			input = (float)(input * (0.01 * intensity));
			
			light.intensity += input;
			
			if(light.intensity < defaultIntensity - maxChange)
			{
				light.intensity = defaultIntensity - maxChange;
			}
			else if(light.intensity > defaultIntensity + maxChange)
			{
				light.intensity = defaultIntensity + maxChange;
			}
		}
	}
}

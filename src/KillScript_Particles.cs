/*
 * Each frame, removes and destroys at most one finished particle system whose emission is enabled,
 * and destroys the whole GameObject once the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class KillScript_Particles : MonoBehaviour
{
	public List<ParticleSystem> particleSystems;
	// Use this for initialization
	void Start ()
	{
		
	}

	// Update is called once per frame
	void Update ()
	{
		if (particleSystems.Count == 0)
			Destroy(gameObject);
		for (int i = 0; i < particleSystems.Count; i++)
		{
			if (!particleSystems[i].IsAlive())
			{
				if (particleSystems[i].emission.enabled)
				{
					Destroy(particleSystems[i]);
					particleSystems.Remove(particleSystems[i]);
					break;
				}
			}
		}
	}
}

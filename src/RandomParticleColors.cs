/*
 * On the first frame that finds live particles, gives each of up to 1000 of them a colour from
 * HSVColor.RandomH, then sets set so the work runs once.
 */
using UnityEngine;

public class RandomParticleColors : MonoBehaviour {

	public bool set = false;

	float range;

	// Use this for initialization
	void Start () {
		range = Random.Range(0f,0.7f);
	}
	
	// Update is called once per frame
	void Update () {
		if(!set){
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[1000];
			int num = particleSystem.GetParticles(particles);
			if(num > 0){
				for(int i = 0; i < num ; i++){
					particles[i].color = HSVColor.RandomH(0f, 0.5f, 1f, 1f).ToColor();
				}
				particleSystem.SetParticles(particles, num);
				set = true;
			}
		}
	}
}

/*
 * Drives a dynamite demo from two buttons: Fire1 lights the fuse and Fire2 resets the bomb to its
 * unlit state. The Fuse coroutine scrolls the fuse texture until its offset reaches 0.43. Unless a
 * reset set explodehalt, it then raises explodeset, which the next Update turns into an Explosion
 * call. Explosion hides the bomb, plays the particles and audio and starts FadeLight. The float
 * fields serve as 0/1 flags, and fuseLit blocks relighting until Fire2 clears it.
 */
using UnityEngine;
using System.Collections;

public class Exploding_Dynamite_MediumFuse : MonoBehaviour {
	
	public GameObject FuseCentre;
	public Light FuseLight;
	public ParticleSystem ExplodeVideoParticles;
	public ParticleSystem SparkTrailsParticles;
	public ParticleSystem SparkParticles;
	public AudioSource ExplodeAudio;
	public GameObject Bomb;
	public GameObject FuseObject;
	public AudioSource BurningFuseAudio;
	public Light ExplodeLight;
	
	float fuselightintensity = 0.4f;	
	float offset;
	float explodeset;
	float explodehalt;
	float nobomb;
	
	private float fadeStart = 1.5f;
	private float fadeEnd;
	private float fadeTime = 1f;
	private float t;
	
	float fuseLit;
	
	// Use this for initialization
	void Start () {
		ExplodeLight.intensity = 0;
	}
	
	// Update is called once per frame
	void Update () {
		

		if (Input.GetButtonDown ("Fire1") && nobomb != 1.0f && fuseLit != 1.0f) {
			offset = 0.0f;
			StartCoroutine("Fuse");
			BurningFuseAudio.Play();
			FuseCentre.SetActive(true);
			explodehalt = 0.0f;
			explodeset = 0;		
		}
		if (Input.GetButtonDown ("Fire2")) {
			explodehalt = 1.0f;
			explodeset = 0;		
			// Setting offset past 0.43 ends a running Fuse loop on its next check, while
			// explodehalt keeps it from arming the explosion.
			offset = 0.5f;
			Bomb.SetActive(true);
			FuseObject.SetActive(true);
			FuseCentre.SetActive(false);
			fuselightintensity = 0;
			FuseObject.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0.0f,0.0f));
			ExplodeVideoParticles.Clear();
			SparkParticles.Clear();
			SparkTrailsParticles.Clear();
			BurningFuseAudio.Stop();
			ExplodeLight.intensity = 0;
			nobomb = 0;
			fuseLit = 0;
		}
		
		// The fuse light flickers by taking a new random intensity between 0.2 and 0.4 every
		// frame.
		fuselightintensity = Random.Range(0.2f, 0.4f);
		FuseLight.intensity = fuselightintensity;
	
			if(explodeset == 1){
				Explosion();
	    }
		
	}
	
	
		
	
	IEnumerator Fuse(){
		while(offset < 0.43f){
			// At 0.11 per second, the offset needs about 0.43 / 0.11 ≈ 3.9 seconds to reach the
			// end.
			offset += Time.deltaTime*0.11f;
			FuseObject.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(offset,0.0f));
            fuseLit = 1;
			yield return 0;	
		}
		if(explodehalt != 1.0f){
		explodeset = 1.0f;
		}		
		offset = 0;
		}
	
	void Explosion(){
			FuseCentre.SetActive(false);
			Bomb.SetActive(false);
			explodeset = 0;
			ExplodeVideoParticles.Play();
			SparkParticles.Play();
			SparkTrailsParticles.Play();
			ExplodeAudio.Play();
			StartCoroutine("FadeLight");
	}
	
	 IEnumerator FadeLight()
    {
        while(t < fadeTime)
        {
            t += Time.deltaTime;
            // fadeEnd is never assigned here and stays 0, so the light falls from 1.5 to 0 over
            // one second; resetting t afterwards lets the next explosion fade again.
            ExplodeLight.intensity = Mathf.Lerp(fadeStart, fadeEnd, t/fadeTime);
            yield return 0;     
        }
        t = 0;
    }
	
	
	
}

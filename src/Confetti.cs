/*
 * Builds a pool of nbConf confetti clips in Awake. The first slots reuse the sources themselves,
 * and the rest are clones of random sources, each with a random position, falling speed and
 * matching scale. Update keeps each clip looping and moves it down, and Reset scatters the clips
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Confetti : MonoBehaviour
{
	public FlashMovieClip[] sources;
	
	public int nbConf = 100;
	
	public List<FlashMovieClip> allConf;
	public List<Vector3> speed;
	// Use this for initialization
	void Awake ()
	{
		allConf = new List<FlashMovieClip>();
		speed = new List<Vector3>();;
		for(int i =0; i<nbConf;i++)
		{
			FlashMovieClip conf = null;
			if(i< sources.Length)
			{
				allConf.Add(sources[i]);
				conf = sources[i];
			}
			else
			{
				int pick = Random.Range(0,sources.Length);
				GameObject go =  (GameObject) GameObject.Instantiate(sources[pick].gameObject);
				 conf = go.GetComponent<FlashMovieClip>();
				conf.mcparent = null;
				conf.transform.parent =  sources[pick].transform.parent;
				
				conf.framerate = Random.Range(5,22);
				
				allConf.Add (conf);
			}
			
			// One random value drives both speed and scale: 0.1 gives scale 1.4 and 0.3 gives 2.2,
			// so faster pieces are larger.
			float randomsp = Random.Range(0.1f,0.3f);
			speed.Add(new Vector3(0,-1*randomsp, 0 ));
			
			conf.transform.localPosition  = new Vector3(Random.Range(-500f,500f),  Random.Range(0f,800f), 0);
			
			float randomScale= 1+randomsp*4;
			 conf.transform.localScale = new Vector3(randomScale, randomScale, randomScale);
			
		}
		
		
	}
	
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	public void Reset ()
	{
		for(int i =0; i<allConf.Count; i++)
		{
			FlashMovieClip conf  = allConf[i];
			conf.transform.localPosition = new Vector3(Random.Range(-500f,500f),  Random.Range(0f,500f), 0);
		}
		
	}
	public void Update()
	{
		for(int i =0; i<allConf.Count; i++)
		{
			FlashMovieClip conf  = allConf[i];
			if(!conf.isPlaying)
			{
				conf.play(string.Empty, true, false);	
			}
			Vector3 sp = speed[i];
			// Speed is scaled by 1000 per second, so a speed of 0.2 falls 200 world units per
			// second.
			conf.transform.position += sp*Time.deltaTime *1000;
		}
		
	}
	
	
}

/*
 * Fires an Animator trigger at random intervals between minTime and maxTime seconds, optionally
 * firing it once right away.
 */
using UnityEngine;

public class RandomTrigger : MonoBehaviour {
	[SerializeField]Animator animator;
	[SerializeField]string triggerName;

	[SerializeField]bool playAtStart;

	float t;

	[SerializeField]float minTime = 5;
	[SerializeField]float maxTime = 10;

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
		// targetT starts at -1, so the first Update sets up the timer instead of counting.
		if(targetT < 0)
        {
			Init ();
			return;
		}
		t += Time.deltaTime;
		if (t>=targetT)
        {
			Play ();
			Ready ();
			t = 0;
			CreateTargetT ();
		}
	}

	void Init()
    {
		if (playAtStart)
        {
			Play ();
		}
		Ready ();
	}

	void Ready()
    {
		t = 0;
		CreateTargetT ();
	}

	void CreateTargetT()
    {
		// The interval is uniform between minTime and maxTime, which gives 5 to 10 seconds with
		// the defaults.
		targetT = minTime + (maxTime - minTime) * Random.value;
	}

	float targetT = -1;
	void Play()
    {
		// Without an Animator, Play does nothing, but the timer keeps running.
		if (animator)
        {
			animator.SetTrigger (triggerName);
		}
	}
}

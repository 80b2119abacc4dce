/*
 * Holds callbacks until this component's Awake or OnDestroy fires, then runs them once and drops
 * them. A callback added after its event has fired runs at once instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CallBackOnUnityPeriod : MonoBehaviour
{

	public enum TYPE
	{
		AWAKE,
		ON_DESTROY,
	}

	Dictionary<TYPE, BasicDelegateV> callbacks = new Dictionary<TYPE, BasicDelegateV> ();
	HashSet<TYPE> already = new HashSet<TYPE> ();

	public void Add (BasicDelegateV callback, TYPE type)
	{
		if (already.Contains (type)) {
			if (callback != null) {
				callback ();
			}
		} else {
			if (!callbacks.ContainsKey (type)) {
				callbacks.Add (type, callback);
			} else {
				callbacks [type] += callback;
			}
		}
	}

	void Awake ()
	{
		Callback (TYPE.AWAKE);
	}

	void OnDestroy ()
	{
		Callback (TYPE.ON_DESTROY);
	}

	void Callback (TYPE type)
	{
		if (callbacks.ContainsKey (type)) {
			callbacks [type] ();
			callbacks.Remove (type);
		}
		// Recording the event lets Add run later callbacks directly.
		already.Add (type);
	}



}

/*
 * On each game start from the navigation controller, a coroutine clears this object's children and
 * adds one booster prefab per equipped booster ID, 0.2 seconds apart, passing each instance its
 * ID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TelbeLia {

public class BoosterInGame : MonoBehaviourExtend {

	[SerializeField] GameObject m_boosterPrefab;

	void Awake()
	{
		NavigationController.GetInstance().OnStart += OnGameStart;
	}

	override protected void OnDestroy ()
	{
		base.OnDestroy();
		NavigationController.GetInstance().OnStart -= OnGameStart;
	}

	void OnGameStart()
	{
		StartCoroutine(FlyInBoosters());
	}

	IEnumerator FlyInBoosters()
	{
		BoosterManager boosterManager = BoosterManager.GetInstance();
		List<string> boosters = boosterManager.EquipBoosters;
		// Clearing first keeps a repeated start from stacking old boosters.
		BasicFunc.ClearChildren(gameObject);

		for( int i = 0; i< boosters.Count; i++)
		{
			GameObject go = GameObject.Instantiate(m_boosterPrefab) as GameObject;
			BasicFunc.SetParent(go, gameObject);
			go.GetComponent<BoosterInGameElement>().Init(boosters[i]);
			yield return new WaitForSeconds(0.2f);
		}
	}
}

}

/*
 * Each enable resets the scan line to a height of -140 and queues repeating 2-second moves of 280
 * up and back down.
 */
using UnityEngine;


public class ScanPanel : MonoBehaviour
{
	//Constraints, should be modified if design changes
	private const float SCAN_HEIGHT = -140;
	private const float SCAN_MOVE_DISTANCE = 280f;
	
	[SerializeField] private GameObject scanLine;
	
	private void OnEnable()
	{
		// Clearing the old animations first stops re-enables from stacking queues on the line.
		AnimationManager.RemoveAllAnimations(scanLine);
		scanLine.SetY(SCAN_HEIGHT);
		AnimationManager.AddAnimation<JDAnimationQueue>(scanLine, -1f).SetData(-1, 
			AnimationManager.AddAnimation<JDAnimationMoveBy>(scanLine, 2f).SetData(new Vector2(0, SCAN_MOVE_DISTANCE)),
			AnimationManager.AddAnimation<JDAnimationMoveBy>(scanLine, 2f).SetData(new Vector2(0, -SCAN_MOVE_DISTANCE))
		);
	}
	
	private void Update()
	{
	}
	
}

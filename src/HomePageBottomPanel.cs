/*
 * Declares a panel type that adds nothing to MonoBehaviourUICheckable, so all its behavior comes
 * from that base.
 */
using UnityEngine;

public class HomePageBottomPanel : MonoBehaviourUICheckable
{

}

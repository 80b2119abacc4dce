/*
 * Empty subclass of BaseObject that adds no members or behavior.
 */
using UnityEngine;

public class ComponentObject : BaseObject
{
	public ComponentObject ()
	{
	}
}

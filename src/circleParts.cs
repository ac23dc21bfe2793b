/*
 * Holds the part transforms that circleBastoidBehavior shrinks one by one on death.
 */
using UnityEngine;

public class circleParts:MonoBehaviour
{
	public Transform[] partsList;
}

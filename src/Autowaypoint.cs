using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Autowaypoint : MonoBehaviour
{
    // Every waypoint in the level.
    public static List<Autowaypoint> waypoints = new List<Autowaypoint>();

    // The waypoints in clear line of sight from this one.
    [HideInInspector] public List<Autowaypoint> connected = new List<Autowaypoint>();

    public virtual void Awake()
    {
        waypoints.Add(this);
    }

    // Every waypoint has registered in its Awake by now, so the connections can be found.
    public virtual void Start()
    {
        connected.Clear();
        foreach (Autowaypoint other in waypoints)
        {
            if (other != this && !Physics.Linecast(transform.position, other.transform.position)) connected.Add(other);
        }
    }

    public virtual void OnDestroy()
    {
        waypoints.Remove(this);
    }

    // The nearest waypoint to pos, or null when there is none.
    public static Autowaypoint FindClosest(Vector3 pos)
    {
        Autowaypoint closest = null;
        float closestDistance = float.MaxValue;
        foreach (Autowaypoint cur in waypoints)
        {
            float distance = (cur.transform.position - pos).sqrMagnitude;
            if (distance < closestDistance)
            {
                closest = cur;
                closestDistance = distance;
            }
        }
        return closest;
    }
}

/*
 * Holds a waypoint's stop probability, stop duration and duration variation as inspector values.
 */
using UnityEngine;

public class PatrolWaypoint : MonoBehaviour
{
    public float StopProbability = .5f;
    public float StopDuration = 3f;
    public float StopDurationVariation = 2f;
}

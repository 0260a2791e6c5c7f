/*
 * Logs the current and previous room indices at the start and at the end of a room transition, one
 * formatted Debug.Log line for each call.
 */
using UnityEngine;

public class RoomsEventsExample : MonoBehaviour
{

    public void StartedRoomTransition(int currentRoom, int previousRoom)
    {
        Debug.Log(string.Format("Started Room Transition - Current Room:{0} - Previous Room:{1}", currentRoom, previousRoom));
    }

    public void FinishedRoomTransition(int currentRoom, int previousRoom)
    {
        Debug.Log(string.Format("Finished Room Transition - Current Room:{0} - Previous Room:{1}", currentRoom, previousRoom));
    }
}

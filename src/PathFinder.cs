using UnityEngine;

/// <summary>
/// Marks a room's walking area; RoomEventManager finds it among the room's children. Rooms carry
/// no walkable map, so NPC walks go in straight lines and nothing here is read.
/// </summary>
public class PathFinder : MonoBehaviour
{
}

using UnityEngine;

/// <summary>
/// Monty's wheelchair carries the laser cannon: the "LaserCannon" object, whose Animator takes the
/// triggers Open_Cannon, Close_Cannon and Fire_Cannon; the fire animation's event calls
/// MontyLaserCannon.FireLaser.
/// </summary>
public class Monty : NPCBehavior
{
    /// <summary>
    /// The cannon opens aimed at the player.
    /// </summary>
    public void OpenCannon()
    {
        FindObjectOfType<MontyLaserCannon>().SetTarget(player.transform);
        GameObject.Find("LaserCannon").GetComponent<Animator>().SetTrigger("Open_Cannon");
    }

    public void CloseCannon()
    {
        GameObject.Find("LaserCannon").GetComponent<Animator>().SetTrigger("Close_Cannon");
    }

    /// <summary>
    /// The death message shown if the cannon's shot kills the player.
    /// </summary>
    public void SetCannonDeathIndex(int index)
    {
        FindObjectOfType<MontyLaserCannon>().deathIndex = index;
    }

    public void FireCannon()
    {
        GameObject.Find("LaserCannon").GetComponent<Animator>().SetTrigger("Fire_Cannon");
    }

    /// <summary>
    /// Rolls to the room's cafeteria door ("PlayerPos/FromCafeteria") and on into the cafeteria.
    /// </summary>
    public void RollToCafeteria()
    {
        Room from = GetCurrentRoom();
        Transform door = EnvironmentController.Instance.GetRoomEventManager(from).transform.Find("PlayerPos/FromCafeteria");
        WalkToPoint(door.localPosition, 0, delegate
        {
            EnvironmentController.Instance.SetCharacterRoom(transform, Room.Cafeteria, from);
        });
    }

    /// <summary>
    /// The unscrewed wheelchair collapses under him.
    /// </summary>
    public void ChairFallApart()
    {
        EnvironmentController.Instance.AddFlag(Flag.UnscrewedMontyWheelchair);
        AudioController.instance.PlaySound("MetalClank");
        SetAnimatorTrigger("FallDown");
    }

    /// <summary>
    /// Hands back the janitor's elevator key.
    /// </summary>
    private void GiveElevatorKey()
    {
        EnvironmentController.Instance.GetItem(Item.ElevatorKey);
    }

    private void UnlockFauna()
    {
        EnvironmentController.Instance.UnlockMonstermon(28);
    }
}

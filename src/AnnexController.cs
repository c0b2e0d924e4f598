/*
 * Publishes the most recently started annex and its room as static state for warpers.
 */
using Dungeonator;

namespace BreachExpansion;

public class AnnexController : BraveBehaviour
{
    public static AnnexController lastLoaded;
    public static RoomHandler currentRoom;
    public void Start()
    {
        currentRoom = transform.position.GetAbsoluteRoom();
        lastLoaded = this;
    }
}

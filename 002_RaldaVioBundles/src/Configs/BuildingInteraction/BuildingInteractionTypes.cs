/*
 * Kind of a building item's interaction, and how a door opens.
 */
namespace RaldaVio.Bundles.Configs.BuildingInteraction
{
    public enum BuildingInteractionType
    {
        None,
        Door,
        Sitting
    }

    public enum DoorOpeningType
    {
        NONE,
        ROTATION,
        DOOR_VR
    }
}

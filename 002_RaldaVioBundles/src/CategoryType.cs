/*
 * Content category of a bundle. The member name goes into request URLs and the value is stored as
 * an int and sent as an int in the bundle DTOs.
 */
namespace RaldaVio.Bundles
{
    public enum CategoryType
    {
        Unknown,
        Avatars,
        Wearables,
        BuildingItems,
        Worlds,
        AvatarAction,
        AddOnCamera,
        Toolset,
        Script,
        UserTab,
        Gimmick,
        AI,
        MiniGame,
        FreeIndie,
        Robots,
        Consumables
    }
}

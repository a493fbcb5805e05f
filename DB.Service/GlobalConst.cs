/*
 * Maps a set name to its uiType: "Config" for Configs, "Set" otherwise.
 */
namespace BL.Utility
{
    public static class GlobalConst
    {
        public static string GetUiType(string setName)
        {
            return setName == "Configs" ? "Config" : "Set";
        }
    }
}

/*
 * Names the three PAC types; each selects its own database file.
 */
namespace Pritatro.CommonCPS.Server.CommonDBConstants
{
    public enum PACType
    {
        Protection,
        Automation,
        Control
    }
}

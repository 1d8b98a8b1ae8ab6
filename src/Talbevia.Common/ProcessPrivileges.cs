/*
 * Three privilege modes: Default, System and CurrentImpersonated, with Default first.
 */
namespace Talbevia.Common
{
    public enum ProcessPrivileges
    {
        Default,
        System,
        CurrentImpersonated
    }
}

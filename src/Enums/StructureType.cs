/*
 * Declares three structure kinds; None is 0, the default value.
 */
namespace Enums
{
    public enum StructureType
    {
        None,
        Building,
        Road
    }
}

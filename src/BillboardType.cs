/*
 * Declares the two billboard kinds, Spherical and Cylindrical, with no behavior attached.
 */
namespace NsMinigolf
{
    public enum BillboardType
    {
        Spherical,
        Cylindrical
    }
}

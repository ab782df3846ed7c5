/*
 * Declares an empty DentedPixel class with no fields or methods.
 */
namespace DentedPixel
{
    public class LeanDummy
    {
    }
}

/*
 * Joins each element's ToString with the separator, so {4, 5} with "-" gives "4-5".
 */
namespace SelbeRio.Common
{
    public static class ArrayExtensions
    {
        public static string ArrayToString<T>(this T[] array, string separator)
        {
            return string.Join(separator, array);
        }
    }
}

namespace SelbeRio.Common
{
    /// <summary>
    /// Wraps an array so arrays of arrays can be serialized.
    /// </summary>
    [System.Serializable]
    public class MultiDimensionalArray<T>
    {
        public T[] elements;

        public MultiDimensionalArray(int size)
        {
            elements = new T[size];
        }
    }
}

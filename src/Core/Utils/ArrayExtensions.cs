namespace Core.Utils
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Shuffles in place, drawing from UnityEngine.Random so that its seed governs the order.
        /// </summary>
        public static void Shuffle<T>(this T[] array)
        {
            for (int i = array.Length - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T swap = array[i];
                array[i] = array[j];
                array[j] = swap;
            }
        }
    }
}

/*
 * Value-replacement helpers: one swaps only the first match in place and returns its index, one
 * swaps every match in place, and one yields a substituted view of a sequence.
 */
namespace RecognitionModule.Extensions
{
    internal static class Extensions
    {
        internal static int Replace<T>(this IList<T> source, T oldValue, T newValue)
        {
            if(source == null)
                throw new ArgumentNullException("source");

            // IndexOf uses the list's own equality; when nothing matches, the list stays unchanged
            // and -1 is returned.
            int index = source.IndexOf(oldValue);
            if (index != -1)
            {
                source[index] = newValue;
            }

            return index;
        }

        /// <summary>
        /// Replaces every match in a single pass over the list, using the default equality.
        /// </summary>
        internal static void ReplaceAll<T>(this IList<T> source, T oldValue, T newValue)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            for (int index = 0; index < source.Count; index++)
            {
                if (EqualityComparer<T>.Default.Equals(source[index], oldValue))
                {
                    source[index] = newValue;
                }
            }
        }

        internal static IEnumerable<T> Replace<T>(this IEnumerable<T> source, T oldValue, T newValue)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // The null check runs at call time, but the substitution happens only as the result is
            // enumerated, so it reflects the source at that moment.
            return source.Select(x => EqualityComparer<T>.Default.Equals(x, oldValue) ? newValue : x);
        }

    }
}

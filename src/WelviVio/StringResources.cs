using System.Collections.Generic;

namespace WelviVio
{
    /// <summary>
    /// The code's hidden strings. Their text is not part of this project: this holds none of them.
    /// </summary>
    public static class StringResources
    {
        public static class Strings
        {
            public static string GetString(int n)
            {
                throw new KeyNotFoundException("hidden string " + n + " is not available");
            }
        }
    }
}

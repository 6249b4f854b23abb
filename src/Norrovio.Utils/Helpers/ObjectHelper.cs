/*
 * Throws ArgumentNullException, naming the parameter, when the given value is null.
 */
using System;

namespace Norrovio.Utils.Helpers
{
    public static class ObjectHelper
    {
        public static void CheckNotNull(object value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }
    }
}

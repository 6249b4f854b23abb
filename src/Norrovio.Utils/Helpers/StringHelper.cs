/*
 * Wraps string.Format: placeholders such as {0} are filled from args in order.
 */
namespace Norrovio.Utils.Helpers
{
    public static class StringHelper
    {
        public static string FillWith(string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}

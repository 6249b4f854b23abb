using System;
using System.Collections.Generic;

namespace Norrovio.Utils.Helpers
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Returns the message of the exception and of each of its inner exceptions, one
        /// a line.
        /// </summary>
        public static string GetNestedMessages(Exception ex)
        {
            var messages = new List<string>();
            for (; ex != null; ex = ex.InnerException)
                messages.Add(ex.Message);
            return string.Join(Environment.NewLine, messages);
        }
    }
}

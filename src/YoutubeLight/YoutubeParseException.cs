/*
 * Exception type carrying a message and the exception that caused it.
 */
namespace YoutubeLight
{
    using System;

    public class YoutubeParseException : Exception
    {
        public YoutubeParseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

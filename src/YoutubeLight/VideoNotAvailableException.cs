namespace YoutubeLight
{
    using System;

    /// <summary>
    /// Exception to use when there are no direct download links for a Youtube video.
    /// </summary>
    public class VideoNotAvailableException : Exception
    {
        /// <summary>
        /// For use without a message.
        /// </summary>
        public VideoNotAvailableException()
        {
        }

        public VideoNotAvailableException(string message) : base(message)
        {
        }
    }
}

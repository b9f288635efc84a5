using System;

namespace zenlera.Etikettierung.Core
{
    /// <summary>
    /// An error whose message is meant for the user, so callers show the message alone.
    /// </summary>
    public class MessageException : Exception
    {
        public MessageException(string _Message) : base(_Message) { }
    }
}

/*
 * Defines the script engine's exception types. ScriptException carries an optional source Location
 * that its Message appends, ScriptTagException narrows it to tag errors, and BreakException is the
 * signal that ends an enclosing loop.
 */
using System;
using Galbenia.Web.Script.Expression;

namespace Galbenia.Web.Script
{
    public class ScriptException : Exception
    {
        private Location location;

        public ScriptException(string message) : base(message)
        {
        }

        /// <summary>
        /// Reuses the inner exception's message as this exception's own.
        /// </summary>
        public ScriptException(Exception innerException) : base(innerException.Message, innerException)
        {
        }

        public ScriptException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public Location Location
        {
            get { return (location); }
            set { location = value; }
        }

        /// <summary>
        /// For XML parse errors, the location's file info is appended with no separator.
        /// MessageException causes return the base message unchanged. Any other cause gets a space
        /// and the full location text. With no location, only the base message is returned, since
        /// concatenating null adds nothing.
        /// </summary>
        public override string Message
        {
            get
            {
                if (InnerException is System.Xml.XmlException)
                {
                    if (location != null)
                        return base.Message + location.FileInfo;
                    else
                        return base.Message;
                }
                else if (InnerException is MessageException)
                {
                    return base.Message;
                }
                else
                {
                    return base.Message + (location != null ? " " + location.ToString() : null);
                }
            }
        }
    }

    public class ScriptTagException : ScriptException
    {
        public ScriptTagException(string message) : base(message)
        {
        }

        public ScriptTagException(Exception innerException) : base(innerException)
        {
        }
    }

    public class BreakException : ScriptTagException
    {
        public BreakException()
            : base("Break exception, terminating the parent loop")
        { }
    }
}

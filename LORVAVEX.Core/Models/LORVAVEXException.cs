/*
 * The abstract base exception for this application, built from a message.
 */
using System;

namespace LORVAVEX.Core.Models
{
    public abstract class LORVAVEXException : ApplicationException
    {
        protected LORVAVEXException(string message)
            : base(message) {
        }
    }

}

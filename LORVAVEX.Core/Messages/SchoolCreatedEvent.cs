using System;
using Microsoft.Practices.Prism.Events;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;

namespace LORVAVEX.Core.Messages
{
    /// <summary>
    /// Single publish / subscribe event that means a new school should be created
    /// </summary>
    public class SchoolCreatedEvent : CompositePresentationEvent<SchoolCreatedMsg>{}

    /// <summary>
    /// info about a school that needs to be created
    /// </summary>
    public class SchoolCreatedMsg
    {
        /// <summary>
        /// The school to be created.
        /// </summary>
        public School School { get; set; }
    }
}

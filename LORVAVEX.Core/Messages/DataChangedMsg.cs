/*
 * Carries a single change notification about a model. It holds the changed model and, optionally,
 * the property-change or collection-change details that ToString turns into a short log line.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Core.Messages
{
	public class DataChangedMsg
	{
        public DataChangedMsg(IModel source)
        {
            Source = source;
        }

        public IModel Source { get; private set; }

        public PropertyChangedEventArgs PropertyChangedEventArgs { get; set; }

        public NotifyCollectionChangedEventArgs CollectionChangedEventArgs { get; set; }

        /// <summary>
        /// ToString reads this name only when CollectionChangedEventArgs is also set.
        /// </summary>
        public string CollectionChanged { get; set; }

        public override string ToString()
        {
            // Property details win over collection details. A collection change is reported only
            // when both the args and the name are present; otherwise only the source is shown.
            if (PropertyChangedEventArgs != null)
                return String.Format("DataChanged: Source={0}, PropertyChanged={1}", Source, PropertyChangedEventArgs.PropertyName);
            else if (CollectionChangedEventArgs != null && CollectionChanged != null)
                return String.Format("DataChanged: Source={0}, CollectionChanged={1}", Source, CollectionChanged);
            else
                return String.Format("DataChanged: Source={0}", Source);
        }
	}
}

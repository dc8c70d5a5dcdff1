/*
 * Publishes data-change notifications for models through a Prism event aggregator. Each
 * OnDataChanged overload wraps the model, plus any property or collection change details, in a
 * DataChangedMsg and passes it to FireDataChanged. FireDataChanged looks up the aggregator from
 * the service locator on first use and publishes a DataChangedEvent. The aggregator and the
 * availability flag are static, so all models share them.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using LORVAVEX.Core.Annotations;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Core.Models
{
    /// <summary>
    /// Zdarzenia dotyczące obiektów klas <see cref="IModel"/> i podobnych.
    /// </summary>
    public static class ModelEvents
    {
        /// <summary>
        /// Cached after the first successful lookup and never reset.
        /// </summary>
        private static IEventAggregator _eventAggregator;
        /// <summary>
        /// Once false, every later notification returns early without another lookup.
        /// </summary>
        private static bool _hasEventAggregation = true;

        /// <summary>
        /// Global switch: while it is true, all notifications are dropped, not queued.
        /// </summary>
        public static bool SurpressDataChanged { get; set; }

        [Obsolete]
        public static void OnDataChanged(this IModel model)
        {
            FireDataChanged(new DataChangedMsg(model));
        }
        private static void FireDataChanged(DataChangedMsg message)
        {
            if (SurpressDataChanged)
                return;
            if (!_hasEventAggregation)
                return;
            if (_eventAggregator == null)
            {
                try
                {
                    // Only NullReferenceException is caught; any other exception from the lookup
                    // reaches the caller and leaves the flag true, so the lookup is tried again on
                    // the next notification.
                    _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();

                    if (_eventAggregator == null)
                        _hasEventAggregation = false;
                }
                catch (NullReferenceException)
                {
                    _hasEventAggregation = false;
                }
            }
            if (_eventAggregator != null)
                _eventAggregator.GetEvent<DataChangedEvent>().Publish(message);
        }

        /// <summary>Wywołuje z artefaktem - powinien być dostępny property w debuggerze.</summary>
        /// <param name="model"></param>
        /// <param name="message"></param>
        public static void OnDataChanged(this IModel model, PropertyChangedEventArgs message)
        {
            FireDataChanged(new DataChangedMsg(model) { PropertyChangedEventArgs = message });
        }

        /// <summary>Wywołanie z kolekcji.</summary>
        /// <param name="model"></param>
        /// <param name="collection">Nazwa kolekcji.</param>
        /// <param name="args"></param>
        public static void OnDataChanged(this IModel model, [Localizable(false)] string collection, NotifyCollectionChangedEventArgs args)
        {
            FireDataChanged(new DataChangedMsg(model) { CollectionChanged = collection, CollectionChangedEventArgs = args });
        }
    }
}

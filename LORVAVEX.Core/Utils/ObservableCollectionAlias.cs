using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace LORVAVEX.Core.Utils
{
	/// <summary>
	/// An observable collection that implements the INotifyCollectionChanged interface
	/// </summary>
	/// <typeparam name="T"></typeparam>
	internal class ObservableCollectionAlias<T> : ObservableCollection<T>, IObservableCollection<T>
	{
		/// <summary>
		/// Adds no behaviour of its own; it only lets ObservableCollection be handed out as
		/// IObservableCollection.
		/// </summary>
		public ObservableCollectionAlias() : base() 
		{ }
		/// <summary>
		/// The items are copied in at construction, so later changes to the list are not seen.
		/// </summary>
		public ObservableCollectionAlias(List<T> list) : base(list) 
		{ }
		public ObservableCollectionAlias(IEnumerable<T> collection) : base(collection) 
		{ }
	}
}

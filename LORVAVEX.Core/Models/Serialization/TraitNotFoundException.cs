using System;
using System.Windows;
using Ionic.Zip;
using System.Xml.Serialization;
using LORVAVEX.Core.Utils;
using LORVAVEX.Core.Messages;
using Microsoft.Practices.Prism.Events;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Properties;

namespace LORVAVEX.Core.Models.Serialization
{
	/// <summary>
	/// The difference between this and an arbitrary exception is we keep track of the trait id in case we can't do anything about it.
	/// </summary>
	public class TraitNotFoundException : Exception
	{
		/// <summary>
		/// The base Message stays the default text; the trait ID is shown only through ToString.
		/// </summary>
		public TraitNotFoundException(string id)
		{
			ID = id;
		}

		public string ID { get; set; }

		public override string ToString()
		{
			// UnknownTraitFormat is expected to hold a {0} placeholder for the trait ID.
			return string.Format(Resources.UnknownTraitFormat, ID);
		}
	}
}

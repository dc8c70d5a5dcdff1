/*
 * Holds a message, a hyperlink (visibility flag, text, command) and string-labelled actions.
 * Equality and hashing use only Message, so two Issues with equal text match whatever their links
 * or actions. A null Message hashes to 0, and Equals(object) accepts nothing but exactly Issue.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;

namespace LORVAVEX.Core.Models
{
	public class Issue
	{
		public string Message { get; set; }
		public bool IsHyperlinkVisible { get; set; }
		public DelegateCommand HyperlinkCommand { get; set; }
		public string HyperlinkText { get; set; }
		public List<Tuple<string, Action>> Actions { get; set; }

		public bool Equals(Issue other)
		{
			if(ReferenceEquals(null, other)) return false;
			if(ReferenceEquals(this, other)) return true;
			return Equals(other.Message, Message);
		}

		public override bool Equals(object obj)
		{
			if(ReferenceEquals(null, obj)) return false;
			if(ReferenceEquals(this, obj)) return true;
			if(obj.GetType() != typeof (Issue)) return false;
			return Equals((Issue) obj);
		}

		public override int GetHashCode()
		{
			return Message == null ? 0 : Message.GetHashCode();
		}
	}
}

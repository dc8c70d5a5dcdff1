/*
 * Defines a Prism publish/subscribe event whose payload wraps a single IGuid Document value.
 */
using LORVAVEX.Core.Models;
using Microsoft.Practices.Prism.Events;

namespace LORVAVEX.Core.Messages
{
  public class OpenDocumentEvent : CompositePresentationEvent<DocumentMsg>
  {
  }

  public class DocumentMsg
  {
    public IGuid Document { get; set; }
  }
}

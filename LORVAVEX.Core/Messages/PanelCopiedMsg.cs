/*
 * Defines a Prism publish/subscribe event whose payload wraps a single PanelModel instance.
 */
using LORVAVEX.Core.Models;
using Microsoft.Practices.Prism.Events;

namespace LORVAVEX.Core.Messages
{
  public class PanelCopiedEvent : CompositePresentationEvent<PanelCopiedMsg>
  {
  }

  public class PanelCopiedMsg
  {
    public PanelModel Panel { get; set; }
  }
}

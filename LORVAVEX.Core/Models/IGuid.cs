/*
 * Exposes a Guid identity; IWorkspaceController.OpenTab takes documents through it.
 */
using System;

namespace LORVAVEX.Core.Models
{
    public interface IGuid
    {
        Guid Guid { get; }
    }
}

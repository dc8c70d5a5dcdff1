/*
 * Two methods that each take an Action; implementers decide when it runs.
 */
using System;

namespace LORVAVEX.Common.Graph
{
    public interface IUITasks
    {
        void RunTaskLater( Action action );

        void RunTask( Action action );
    }
}

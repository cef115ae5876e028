/*
 * Group future: failed if either child failed, succeeded only when both succeeded.
 */
using Tordara.Utility;

namespace Tordara.ActiveObject.Framework
{
    public class FutureAll : FutureGroup
    {
        public FutureAll(Future leftFuture, Future rightFuture)
            : base(leftFuture, rightFuture)
        {
            getStateDelegate = new GetStateDelegate(base.All);
        }
    }
}

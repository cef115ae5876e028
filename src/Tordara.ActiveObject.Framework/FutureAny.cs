/*
 * Two futures grouped, with their combined state computed by the base class's Any rule.
 */
namespace Tordara.ActiveObject.Framework
{
    public class FutureAny : FutureGroup
    {
        public FutureAny(Future leftFuture, Future rightFuture)
            : base(leftFuture, rightFuture)
        {
            getStateDelegate = Any;
        }
    }
}

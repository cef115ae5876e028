/*
 * Composite future whose state is never stored but computed from two child futures on each read.
 * The constructor keeps references to both children. A subclass assigns getStateDelegate to Any or
 * All, since _GetInternalState calls it directly. Reading State takes this group's read lock and
 * then each child's own lock in turn.
 */
using Tordara.Utility;

namespace Tordara.ActiveObject.Framework
{
    public class FutureGroup : Future
    {
        protected Future _leftFuture;
        protected Future _rightFuture;
        /// <summary>
        /// Chosen by the subclass constructor, as FutureAll does with All.
        /// </summary>
        protected GetStateDelegate getStateDelegate = null;

        public FutureGroup(Future leftFuture, Future rightFuture)
        {
            _leftFuture = leftFuture;
            _rightFuture = rightFuture;
        }

        protected override FutureStateId _GetInternalState()
        {
            // Runs under the caller's read lock on this group; the children's locks are separate
            // objects, so no lock is entered twice.
            return getStateDelegate();
        }

        /// <summary>
        /// Succeeded as soon as either child succeeded, Failed only when both failed, otherwise
        /// Pending. Example: left Failed and right Pending gives Pending, because the right child
        /// may still succeed; left Failed and right Succeeded gives Succeeded.
        /// </summary>
        protected FutureStateId Any()
        {
            /*
              1) if (P && P) = P
              2) if (F && P) = P
              3) if (P && F) = P
              4) if (F && F) = F
              5) if (S && P) = S     
              6) if (P && S) = S
              7) if (S && F) = S
              8) if (F && S) = S
              9) if (S && S) = S
             */
            FutureStateId leftFutureState = _leftFuture.State;
            // The two children are read one after the other, so the pair is not one snapshot; a
            // child may change between the reads.
            FutureStateId rightFutureState = _rightFuture.State;            
            if(leftFutureState == FutureStateId.Pending && rightFutureState == FutureStateId.Pending)//1
                return FutureStateId.Pending;
            else if (leftFutureState == FutureStateId.Failed && rightFutureState == FutureStateId.Pending)//2
                return FutureStateId.Pending;
            else if (leftFutureState == FutureStateId.Pending && rightFutureState == FutureStateId.Failed)//3
                return FutureStateId.Pending;
            else if (leftFutureState == FutureStateId.Failed && rightFutureState == FutureStateId.Failed)//4
                return FutureStateId.Failed;
            else if (leftFutureState == FutureStateId.Succeeded && rightFutureState == FutureStateId.Pending)//5
                return FutureStateId.Succeeded;
            else if (leftFutureState == FutureStateId.Pending && rightFutureState == FutureStateId.Succeeded)//6
                return FutureStateId.Succeeded;
            else if (leftFutureState == FutureStateId.Succeeded && rightFutureState == FutureStateId.Failed)//7
                return FutureStateId.Succeeded;
            else if (leftFutureState == FutureStateId.Failed && rightFutureState == FutureStateId.Succeeded)//8
                return FutureStateId.Succeeded;
            else//9
                return FutureStateId.Succeeded;
        }

        /// <summary>
        /// Failed as soon as either child failed, even while the other is still pending; Succeeded
        /// only when both succeeded; otherwise Pending. Example: left Pending and right Failed
        /// gives Failed, so a wait on the group ends early; left Succeeded and right Pending stays
        /// Pending.
        /// </summary>
        protected FutureStateId All()
        {
            /*
                1) if (F && S) = F
                2) if (S && F) = F
               
               3) if (P && S) = P
               4) if (S && P) = P
              
               5) if (P && P) = P
               6) if (F && P) = F
               7) if (P && F) = F
               
               8) if (F && F) = F
               9) if (S && S) = S
             */
            FutureStateId leftFutureState = _leftFuture.State;
            FutureStateId rightFutureState = _rightFuture.State;
            if (leftFutureState == FutureStateId.Failed && rightFutureState == FutureStateId.Succeeded)//1
                return FutureStateId.Failed;
            else if (leftFutureState == FutureStateId.Succeeded && rightFutureState == FutureStateId.Failed)//2
                return FutureStateId.Failed;

            else if (leftFutureState == FutureStateId.Pending && rightFutureState == FutureStateId.Succeeded)//3
                return FutureStateId.Pending;
            else if (leftFutureState == FutureStateId.Succeeded && rightFutureState == FutureStateId.Pending)//4
                return FutureStateId.Pending;

            else if (leftFutureState == FutureStateId.Pending && rightFutureState == FutureStateId.Pending)//5
                return FutureStateId.Pending;
            else if (leftFutureState == FutureStateId.Failed && rightFutureState == FutureStateId.Pending)//6
                return FutureStateId.Failed;
            else if (leftFutureState == FutureStateId.Pending && rightFutureState == FutureStateId.Failed)//7
                return FutureStateId.Failed;
            
            else if (leftFutureState == FutureStateId.Failed && rightFutureState == FutureStateId.Failed)//8
                return FutureStateId.Failed;
            else//9
                return FutureStateId.Succeeded;
        }
    }
}

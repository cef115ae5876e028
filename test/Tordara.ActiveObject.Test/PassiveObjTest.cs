/*
 * Declares a plain class marked as an active object, whose public methods each carry an
 * OperationAttribute giving a priority, the operation type Operation<int> and a guard name as a
 * string. Each guard string except one matches one of the private bool methods at the bottom.
 * Those guards either pass at once, pass after a sleep, or throw. The static fields hold the
 * return values, delays and exception texts used by the servant methods and guards, so callers can
 * compare results against them.
 */
using NUnit.Framework;
using System;
using System.Threading;
using Tordara.ActiveObject.Framework;

namespace Tordara.ActiveObject.Test {

    [ActiveObjectAttribute]
    public class PassiveObjTest
    {
        //servant method delegates with guard delegates that returns true / false
        public static int GuardedDoSomethingOKReturnValue = 100;
        public static int GuardedDoSomethingDenyReturnValue = 200;
        public static int GuardedDoSomethingOKDelayedReturnValue = 300;
        /// <summary>
        /// Delays are in seconds and multiplied by 1000 before Thread.Sleep: 5000 ms in
        /// AllowDelayed, and 20000 ms on the first call to Deny.
        /// </summary>
        public static int GuardedDelayTimeInSeconds = 5;
        public static int GuardedDenyDelayTimeInSeconds = 20;
        public static string GuardedExceptionText = "Guard throws exception";
        public static string ServantExceptionText = "Servant throws exception";

        [OperationAttribute(OperationPriorityId.Normal, typeof(Operation<int>), "Allow")]
        public int GuardedDoSomethingOK(int p1, string p2) {
            return GuardedDoSomethingOKReturnValue;
        }

        [OperationAttribute(OperationPriorityId.Normal, typeof(Operation<int>), "Deny")]
        public int GuardedDoSomethingDeny(int p1, string p2) {
            return GuardedDoSomethingDenyReturnValue;
        }

        [OperationAttribute(OperationPriorityId.Normal, typeof(Operation<int>), "AllowDelayed")]
        public int GuardedDoSomethingOKDelayed(int p1, string p2) {
            return GuardedDoSomethingOKDelayedReturnValue;
        }


        [OperationAttribute(OperationPriorityId.Normal, typeof(Operation<int>), "Allow")]
        public void VoidDoSomething() {
        }

        /// <summary>
        /// The five priority methods differ only in their OperationPriorityId, and each hands p1
        /// back unchanged as its result.
        /// </summary>
        [OperationAttribute(OperationPriorityId.Highest, typeof(Operation<int>), "Allow")]
        public int HighestPriorityDoSomething(int p1, string p2) {
            return p1;
        }

        [OperationAttribute(OperationPriorityId.Higher, typeof(Operation<int>), "Allow")]
        public int HigherPriorityDoSomething(int p1, string p2) {
            return p1;
        }

        [OperationAttribute(OperationPriorityId.Normal, typeof(Operation<int>), "Allow")]
        public int NormalPriorityDoSomething(int p1, string p2) {
            return p1;
        }

        [OperationAttribute(OperationPriorityId.Lower, typeof(Operation<int>), "Allow")]
        public int LowerPriorityDoSomething(int p1, string p2) {
            return p1;
        }

        [OperationAttribute(OperationPriorityId.Lowest, typeof(Operation<int>), "Allow")]
        public int LowestPriorityDoSomething(int p1, string p2) {
            return p1;
        }

        [OperationAttribute(OperationPriorityId.Normal, typeof(Operation<int>), "Allow")]
        public int NormalPrioritySleep(int sleepForInMilliseconds) {
            // The result is the same millisecond count that was slept, so a caller can see which
            // request finished.
            Future.Sleep(sleepForInMilliseconds);

            return sleepForInMilliseconds;
        }

        //methods that generates error conditions and exceptions
        [OperationAttribute(OperationPriorityId.Normal, typeof(Operation<int>), "Allow")]
        public int ErrorServantDoSomething(int p1, string p2) {
            // Here the guard named is Allow, which returns true, so the exception comes from the
            // servant body.
            throw new Exception(ServantExceptionText);
        }

        [OperationAttribute(OperationPriorityId.Normal, typeof(Operation<int>), "AllowException")]
        public int ErrorGuardDoSomething(int p1, string p2) {
            return GuardedDoSomethingOKReturnValue;
        }

        /// <summary>
        /// No method in this class has the name given as the guard here.
        /// </summary>
        [OperationAttribute(OperationPriorityId.Normal, typeof(Operation<int>), "Allow32d3r3t5umn6y")]
        public int WrongGuardNameDoSomething(int p1, string p2) {
            return GuardedDoSomethingOKReturnValue;
        }

        //guards
        private bool Allow() {
            return true;
         }

        /// <summary>
        /// Instance state read and cleared by Deny, so the same object behaves differently on its
        /// first call than on later ones; it starts as true.
        /// </summary>
        private bool _deny = true;

        private bool Deny() {
            // Only the first call waits, for 20 × 1000 = 20000 ms; clearing _deny makes every
            // later call skip the wait. Both paths return true.
            if (_deny) {
                Thread.Sleep(GuardedDenyDelayTimeInSeconds * 1000);
                _deny = false;
            }
            return true;
        }

        private bool AllowDelayed() {
            Thread.Sleep(GuardedDelayTimeInSeconds * 1000);
            return true;
        }

        private bool AllowException() {
            // Never returns a bool; every call throws with GuardedExceptionText as the message.
            throw new Exception(GuardedExceptionText);
        }
    }
}

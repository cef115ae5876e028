/*
 * Signature of the WhenOperationProcessed event: the sender and the processed operation.
 */
namespace Tordara.ActiveObject.Framework
{
    public delegate void ProcessOperationHandler(object sender, IOperation operation);
}

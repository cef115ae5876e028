/*
 * Work unit with a precondition check, the work itself and a rollback.
 */
namespace Tordara.ActiveObject.Framework
{
    public interface IServant<TReturnValue>
    {
        TReturnValue DoWork();
        void RollbackWork();
        bool CanDoWork();
    }
}

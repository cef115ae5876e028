/*
 * Callback that receives a progress report as a single integer value.
 */
namespace Tordara.ActiveObject.Framework
{
    public delegate void ProgressDelegate(int progress);
}

/*
 * Predicate that receives a sender and returns whether work may proceed.
 */
namespace Tordara.ActiveObject.Framework
{
    public delegate bool GuardDelegate(object sender);
}

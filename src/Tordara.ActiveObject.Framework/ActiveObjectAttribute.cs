/*
 * Empty marker attribute: it stores no values and defines no behavior.
 */
#region Using Directives

using System;

#endregion

namespace Tordara.ActiveObject.Framework
{
    public class ActiveObjectAttribute : Attribute
    {
        public ActiveObjectAttribute()
        {
        }
    }
}

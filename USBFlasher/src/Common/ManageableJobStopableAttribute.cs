using System;

namespace Common
{
    /// <summary>
    /// Marks a ManagableThreadJob whose Stop() may be requested.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ManageableJobStopableAttribute : Attribute
    {
    }
}

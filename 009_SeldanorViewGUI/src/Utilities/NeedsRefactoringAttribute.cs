using System;

namespace Seldanor.View.GUI.Utilities
{
    /// <summary>
    /// Marks a type whose design is known to need rework; the reason says why.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = false)]
    public sealed class NeedsRefactoringAttribute : Attribute
    {
        public NeedsRefactoringAttribute(string reason)
        {
        }
    }
}

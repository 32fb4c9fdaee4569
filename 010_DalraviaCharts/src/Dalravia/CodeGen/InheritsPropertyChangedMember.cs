using System;

namespace Dalravia.CodeGen
{
    /// <summary>
    /// This attribute will be used to indicate that the class should have a property which is a copy of the defined Dependency property
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    sealed class InheritsPropertyChangedMember : Attribute
    {
        /// <summary>
        /// Creates an instance of InheritsPropertyChangedMember
        /// </summary>
        public InheritsPropertyChangedMember()
        { 
        }
    }
}

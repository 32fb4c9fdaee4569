using System;

namespace Dalravia.CodeGen
{
    /// <summary>
    /// Declares a dependency property. This will be used to drive code generation as part of the build process.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    sealed class DependencyPropertyDecl : Attribute
    {
        /// <summary>
        /// Public fields rather than properties, so they can also be set as named arguments in the
        /// attribute usage. The type is given as a string, not a Type, so the generator works from
        /// the text.
        /// </summary>
        public string name;
        public string type;
        /// <summary>
        /// Attribute arguments must be compile-time constants, typeof expressions or arrays of
        /// these, so the default value can only take such forms.
        /// </summary>
        public object defaultValue;
		public string summary;
		/// <summary>
		/// Stays false unless the five- or six-argument constructor is used or it is set as a named
		/// argument.
		/// </summary>
		public bool generateCLRAccessor;
		/// <summary>
		/// Null unless given, either through the six-argument constructor or as a named argument.
		/// </summary>
		public string typeConverter;

		/// <summary>
		/// Initializes a new instance of the <see cref="DependencyPropertyDecl"/> class.
		/// </summary>
		/// <param name="name">The property name. Must be a valid C# identifier.</param>
		/// <param name="type">The property type.</param>
		/// <param name="defaultValue">The default value.</param>
		public DependencyPropertyDecl(string name, string type, object defaultValue)
        {
            // Summary, generateCLRAccessor and typeConverter keep their defaults of null, false
            // and null. Each longer overload sets one more field, in the same order.
            this.name = name;
            this.type = type;
            this.defaultValue = defaultValue;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="DependencyPropertyDecl"/> class.
		/// </summary>
		/// <param name="name">The property name. Must be a valid C# identifier.</param>
		/// <param name="type">The property type.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="summary">A description of the property.</param>
        public DependencyPropertyDecl(string name, string type, object defaultValue, string summary)
        {
            this.name = name;
            this.type = type;
            this.defaultValue = defaultValue;
            this.summary = summary;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="DependencyPropertyDecl"/> class.
		/// </summary>
		/// <param name="name">The property name. Must be a valid C# identifier.</param>
		/// <param name="type">The property type.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="summary">A description of the property.</param>
		/// <param name="generateCLRAccessor">True to generate automatic getter and setter methods for the property.</param>
        public DependencyPropertyDecl(string name, string type, object defaultValue, string summary, bool generateCLRAccessor)
        {
            this.name = name;
            this.type = type;
            this.defaultValue = defaultValue;
            this.summary = summary;
            this.generateCLRAccessor = generateCLRAccessor;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="DependencyPropertyDecl"/> class.
		/// </summary>
		/// <param name="name">The property name. Must be a valid C# identifier.</param>
		/// <param name="type">The property type.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="summary">A description of the property.</param>
		/// <param name="generateCLRAccessor">True to generate automatic getter and setter methods for the property.</param>
		/// <param name="typeConverter">Optional <see cref="System.ComponentModel.TypeConverter"/> override for Xaml reader. Defaults to <see cref="DoubleConverter"/> for Double types</param>
		public DependencyPropertyDecl(string name, string type, object defaultValue, string summary, bool generateCLRAccessor, string typeConverter)
		{
			this.name = name;
			this.type = type;
			this.defaultValue = defaultValue;
			this.summary = summary;
			this.generateCLRAccessor = generateCLRAccessor;
			this.typeConverter = typeConverter;
		}
    }
}

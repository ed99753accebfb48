namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Marks a method that runs when the module loads, as AssemblyLoader.Attach must; net48 lacks
    /// the attribute that the compiler looks for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

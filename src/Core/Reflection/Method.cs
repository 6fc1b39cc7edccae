using System.Reflection;
using System.Runtime.CompilerServices;

namespace Sollano.Framework.Core.Reflection
{
    /// <summary>
    /// A wrapper for making calling a method of a clrobject object
    /// </summary>
    /// <typeparam name="TypeObject">The clr type the clrobject is attempting edit</typeparam>
    /// <typeparam name="TypeReturn">The return value of the function</typeparam>
    public class Method<TypeObject, TypeReturn>
    {
        private TypeObject _object;
        private MethodInfoDelegate _delegate;

        /// <summary>
        /// Create an instance of Method
        /// </summary>
        /// <param name="obj">The object to reflect over</param>
        /// <param name="method">The method information to call</param>
        public Method(TypeObject obj, MethodInfo method)
        {
            _object = obj;
            // The delegate is built once here and reused by every Invoke.
            _delegate = InvokeMethodInfo.CreateMethodInfoDelegate(method);
        }

        /// <summary>
        /// Invoke a method
        /// </summary>
        /// <param name="parameters">The list of params to pass to the method</param>
        /// <returns>The return value</returns>
        public TypeReturn Invoke(params object[] parameters)
        {
            // Every call runs against the object captured at construction.
            return (TypeReturn)_delegate(_object, parameters);
        }
    }
}

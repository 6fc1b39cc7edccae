using System.Reflection;

namespace Sollano.Framework.Core.Reflection
{
    /// <summary>
    /// Prepares delegates that call a method through its MethodInfo.
    /// </summary>
    public static class InvokeMethodInfo
    {
        /// <summary>
        /// Creates a delegate that invokes the method on a target with the arguments given
        /// </summary>
        /// <param name="method">The method to call</param>
        /// <returns>A delegate returning the method's result, or null for a void method</returns>
        public static MethodInfoDelegate CreateMethodInfoDelegate(MethodInfo method)
        {
            return delegate(object target, object[] parameters)
            {
                return method.Invoke(target, parameters);
            };
        }
    }
}

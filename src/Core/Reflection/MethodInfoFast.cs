namespace Sollano.Framework.Core.Reflection
{
	/// <summary>
	/// Takes a target and args and invokes the type as specified in the delegate creator
	/// argument.
	/// </summary>
	/// <param name="target">An instanced target to invoke the method on</param>
	/// <param name="paramters">the args to send to the method</param>
	/// <returns></returns>
	public delegate object MethodInfoDelegate(object target, object[] paramters);
}

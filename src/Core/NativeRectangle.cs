/*
 * Native rectangle edges as four sequential ints for interop.
 */
using System.Runtime.InteropServices;

namespace Sollano.Framework.Core
{
	[StructLayout(LayoutKind.Sequential)]
	public struct NativeRectangle
	{
		public int left, top, right, bottom;
	}
}

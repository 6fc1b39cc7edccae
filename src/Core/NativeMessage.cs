/*
 * Mirrors a native message record for interop; sequential layout keeps the fields in declaration
 * order.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Sollano.Framework.Core
{
	[StructLayout(LayoutKind.Sequential)]
	public struct NativeMessage
	{
		public IntPtr hWnd;
		public uint msg;
		public IntPtr wParam;
		public IntPtr lParam;
		public uint time;
		public Point p;
	}
}

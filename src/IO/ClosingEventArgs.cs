/*
 * Carries no data of its own; it is the argument type of OnClosing.
 */
using System;

namespace Sollano.Framework.IO
{
  public class ClosingEventArgs : EventArgs
  {
  }
}

namespace Sollano.Framework.Core
{
    /// <summary>
    /// Receives the text that was entered in response to a prompt.
    /// </summary>
    /// <param name="text">the entered text</param>
    public delegate void InputHandler(string text);
}

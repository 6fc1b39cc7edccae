namespace Sollano.Framework.Core
{
    /// <summary>
    /// Text console. The answer to a prompt arrives later through the InputHandler callback, not as
    /// a return value.
    /// </summary>
    public interface IConsole
    {
        void Write(string text);
        void WriteLine(string text);

        string Chomp(string str);

        /// <summary>
        /// Prompt for an input
        /// 
        /// Note that you have to type the response into the consoler, instead of the regular form
        /// like for all other commands.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="callback"></param>
        void Prompt(string text, InputHandler callback);
    }
}

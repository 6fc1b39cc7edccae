namespace Sollano.Framework.Profiling
{
	/// <summary>
    /// Called whenever an event occurs that hands off sample information to
    /// available listeners.
    /// </summary>
    /// <param name="sample"></param>
    public delegate void ProfilerCallback(ProfilingSample sample);
}

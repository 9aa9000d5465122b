// Stand-in for the host program's plug-in framework (DigitalPersona.HPPT), which is not ours and is
// not rebuilt. The real moniker starts the object elevated through COM after a UAC prompt; there is
// no COM or UAC here, so the object is created in this process.
using System;

namespace DigitalPersona.HPPT
{
    /// <summary>
    /// An object running with elevated rights.
    /// </summary>
    public interface IElevated<T>
    {
        T Instance { get; }
    }

    /// <summary>
    /// Creates the elevated object; throws OperationCanceledException when the user declines.
    /// </summary>
    public interface IElevationMoniker<T>
    {
        IElevated<T> Create();
    }

    /// <summary>
    /// Base class of the objects that are created elevated.
    /// </summary>
    public abstract class ElevationMonikerBase
    {
    }

    public class ElevationMoniker<TInterface, TClass> : IElevationMoniker<TInterface>
        where TClass : ElevationMonikerBase, TInterface, new()
    {
        public IElevated<TInterface> Create()
        {
            return new Elevated(new TClass());
        }

        private sealed class Elevated : IElevated<TInterface>
        {
            public Elevated(TInterface instance)
            {
                Instance = instance;
            }

            public TInterface Instance { get; }
        }
    }
}

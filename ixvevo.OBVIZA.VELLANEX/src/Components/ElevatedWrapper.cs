/*
 * Holds an IElevated<T> object together with an ElevationResult, both set once in the constructor
 * and exposed as read-only properties.
 */
using DigitalPersona.HPPT;

namespace ixvevo.OBVIZA.VELLANEX.Components
{
    public sealed class ElevatedWrapper<T>
    {
        public ElevatedWrapper(IElevated<T> elevatedObject, ElevationResult result)
        {
            Instance = elevatedObject;
            Result = result;
        }

        public IElevated<T> Instance { get; }

        public ElevationResult Result { get; }
    }
}

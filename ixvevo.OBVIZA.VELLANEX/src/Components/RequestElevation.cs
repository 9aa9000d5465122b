/*
 * Asks the moniker for an elevated instance and catches any exception its Create throws, so the
 * caller gets the outcome as an ElevationResult inside an ElevatedWrapper. A cancel is reported as
 * Declined and any other exception as Failed. In both cases the wrapped instance stays null.
 */
using System;
using DigitalPersona.HPPT;
using ixvevo.OBVIZA.VELLANEX.Logging;

namespace ixvevo.OBVIZA.VELLANEX.Components
{
    public enum ElevationResult
    {
        Success,
        Declined,
        Failed
    }

    public interface IRequestElevation<T>
    {
        ElevatedWrapper<T> Request();
    }

    public sealed class RequestElevation<T> : IRequestElevation<T> where T : class
    {
        private readonly IElevationMoniker<T> m_ElevationMoniker;

        public RequestElevation(IElevationMoniker<T> elevationMoniker)
        {
            m_ElevationMoniker = elevationMoniker;
        }

        public ElevatedWrapper<T> Request()
        {
            HpLogger.Log.TraceIn();
            HpLogger.Log.Verbose("Requesting elevation");
            IElevated<T> elevated = null;
            // Starts as Success and changes only when Create throws.
            ElevationResult result = ElevationResult.Success;

            try
            {
                elevated = m_ElevationMoniker.Create();
            }
            catch (OperationCanceledException)
            {
                // OperationCanceledException is caught before the general handler, so a user's
                // cancel is told apart from other failures.
                result = ElevationResult.Declined;
                HpLogger.Log.Verbose("User canceled UAC elevation");
            }
            catch (Exception ex)
            {
                result = ElevationResult.Failed;
                HpLogger.Log.Error("UAC Elevation failed: " + ex.Message);
            }
            finally
            {
                HpLogger.Log.TraceOut();
            }

            return new ElevatedWrapper<T>(elevated, result);
        }
    }
}

/*
 * Requests an elevated object through a moniker and reports the outcome as a result value instead
 * of an exception. Each call to Request runs the moniker's Create once, maps a cancellation to
 * Declined and any other exception to Failed, and returns the object together with that result in
 * an ElevatedWrapper. Callers check Result before they use Instance.
 */
using ixvevo.OBVIZA.CPR.Logging;
using DigitalPersona.HPPT;
using System;
using System.Security.Principal;

namespace ixvevo.OBVIZA.CPR.Components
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

    /// <summary>
    /// Pairs the outcome of an elevation request with the elevated object, which is null unless
    /// Result is Success.
    /// </summary>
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

    public sealed class RequestElevation<T> : IRequestElevation<T>
        where T : class
    {
        public RequestElevation(IElevationMoniker<T> elevationMoniker)
        {
            m_ElevationMoniker = elevationMoniker;
        }

        /// <summary>
        /// Never throws; cancellation and errors are reported through Result.
        /// </summary>
        public ElevatedWrapper<T> Request()
        {
            HpLogger.Log.TraceIn();
            HpLogger.Log.Verbose("Requesting elevation");
            IElevated<T> elevatedObj = null;
            // Success is the default; only an exception thrown by Create below changes it.
            ElevationResult elevationResult = ElevationResult.Success;

            try
            {
                elevatedObj = m_ElevationMoniker.Create();
            }
            catch (OperationCanceledException)
            {
                // A canceled prompt is reported as Declined, not Failed, and logged only at
                // verbose level.
                elevationResult = ElevationResult.Declined;
                HpLogger.Log.Verbose("User canceled UAC elevation");
            }
            catch (Exception ex)
            {
                elevationResult = ElevationResult.Failed;
                HpLogger.Log.Error("UAC Elevation failed: " + ex.Message);
            }
            finally
            {
                // Runs on every path, so trace-in and trace-out stay paired.
                HpLogger.Log.TraceOut();
            }

            return new ElevatedWrapper<T>(elevatedObj, elevationResult);
        }

        private readonly IElevationMoniker<T> m_ElevationMoniker;
    }
}

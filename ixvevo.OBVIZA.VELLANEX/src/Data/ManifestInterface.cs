using System.ComponentModel;
using ixvevo.OBVIZA.VELLANEX.Helper;

namespace ixvevo.OBVIZA.VELLANEX.Data
{
    /// <summary>
    /// Values start at 1, so a default zero is not a valid watch status.
    /// </summary>
    public enum WatchStatus
    {
        Watch = 1,
        NotWatching = 2,
        WatchIfInstalled = 3
    }

    public enum OperationMode
    {
        unknown,
        low,
        medium,
        high
    }

    //Suppress warning since per spec unknown is lower case
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum RepetitionRule
    {
        /// <summary>
        /// Has no localized description, unlike the three rule levels below.
        /// </summary>
        unknown,
        [LocalizedDescription("NetworkIsolationLow", typeof(Properties.Strings))]
        low,
        [LocalizedDescription("NetworkIsolationMedium", typeof(Properties.Strings))]
        medium,
        [LocalizedDescription("NetworkIsolationHigh", typeof(Properties.Strings))]
        high
    }

    /// <summary>
    /// Used to identifying an object in a collection
    /// </summary>
    public interface IItem
    {
        /// <summary>
        /// The localized friendly name of the object
        /// </summary>
        string Name { get; }
    }
}

namespace MonitoringProcess
{
    /// <summary>
    /// A process monitoring entry: what executeUpdateNonQuery writes back to it.
    /// </summary>
    public class ProcessEntity
    {
        /// <summary>
        /// Written into EndTime as given, with no format imposed.
        /// </summary>
        public string EndTime { get; set; }
    }
}

namespace SharedCS.QueueProcessor
{
    /// <summary>
    /// The owner of the current run, told when what the run works on has changed.
    /// </summary>
    public interface IRunManager
    {
        void ResetCurrentRunWithAbort(bool resetAntiThrashingOnly);
    }
}

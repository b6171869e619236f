/// <summary>
/// Sent by ProductionProcess.ProcessFinished when a production, construction or upgrade ends,
/// either by running out or by a boost.
/// </summary>
public class ProcessFinishedEvent
{
    public ProductionProcess FinishedProcess { get; private set; }
    public bool WasBoosted { get; private set; }

    public ProcessFinishedEvent(ProductionProcess finishedProcess, bool wasBoosted)
    {
        FinishedProcess = finishedProcess;
        WasBoosted = wasBoosted;
    }
}

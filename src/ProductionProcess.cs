using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// One timed process of a building: a good or event being produced, "idle" earnings, or a
/// construction or upgrade. Its end time is kept on the server clock; Update fires ProcessFinished
/// once when it is reached, Boost fires it at once.
/// </summary>
public class ProductionProcess
{
    public event Action<ProcessFinishedEvent> ProcessFinished;
    public event Action<int> BoostCostChanged;

    public Producable Good { get; private set; }
    public bool IsProducing { get; private set; }

    int buildingId;
    bool isAutomatedProcess;
    bool finished;
    int lastBoostCost = -1;

    /// <summary>
    /// Duration in seconds used by Start when no end time is known yet.
    /// </summary>
    int timeNeeded;
    bool hasEndTime;
    DateTime endTime;

    public ProductionProcess(Producable good, int buildingId)
    {
        Good = good;
        this.buildingId = buildingId;
        timeNeeded = good.time;
    }

    /// <summary>
    /// A process the server already runs: it ends at the server's production_ending_at.
    /// </summary>
    public ProductionProcess(ProcessServerData data, int buildingId)
    {
        Good = GetGoodForAssetID(data.asset_id);
        this.buildingId = buildingId;
        timeNeeded = Good.time;
        endTime = data.production_ending_at;
        hasEndTime = true;
    }

    static Producable GetGoodForAssetID(string assetId)
    {
        Producable good;
        if (assetId != "idle" && assetId != "constructing" && assetId != "upgrading")
        {
            if (GameMaster.Instance.Balancing.all_events_and_goods.TryGetValue(assetId, out good))
            {
                return good;
            }
            Debug.LogWarning("Process asset " + assetId + " not found in balancing goods and events");
        }
        good = new Producable();
        good.asset_id = assetId;
        good.actions = new Dictionary<string, List<BalancingRequirement>>();
        return good;
    }

    static DateTime ServerNow
    {
        get { return DateTime.UtcNow - TimeHelper.serverClientTimeDiff; }
    }

    /// <summary>
    /// Hard currency needed to finish now, from the time left.
    /// </summary>
    public int BoostCost
    {
        get { return GermanTownHelper.GetBoostCostForProduction((int)Math.Ceiling(GetTimeLeft().TotalSeconds)); }
    }

    /// <summary>
    /// Starts the clock. A new process runs for the good's time (an automated one for its recursive
    /// cost, until the server gives the real time); a server process keeps its end time.
    /// </summary>
    public void Start()
    {
        if (finished)
            return;

        if (!hasEndTime)
        {
            int seconds = isAutomatedProcess ? Good.GetRecursiveCost(new StringBuilder()) : timeNeeded;
            endTime = ServerNow.AddSeconds(seconds);
            hasEndTime = true;
        }
        IsProducing = true;
        lastBoostCost = BoostCost;
    }

    public void Update()
    {
        if (!IsProducing)
            return;

        if (GetTimeLeft().TotalSeconds <= 0)
        {
            Finish(false);
            return;
        }

        int boostCost = BoostCost;
        if (boostCost != lastBoostCost)
        {
            lastBoostCost = boostCost;
            if (BoostCostChanged != null)
                BoostCostChanged(boostCost);
        }
    }

    public void Boost()
    {
        if (finished)
            return;

        endTime = ServerNow;
        hasEndTime = true;
        Finish(true);
    }

    void Finish(bool wasBoosted)
    {
        finished = true;
        IsProducing = false;
        if (ProcessFinished != null)
            ProcessFinished(new ProcessFinishedEvent(this, wasBoosted));
    }

    /// <summary>
    /// Time until the end, never below zero; before Start it is the whole duration.
    /// </summary>
    public TimeSpan GetTimeLeft()
    {
        if (!hasEndTime)
            return TimeSpan.FromSeconds(Mathf.Max(0, timeNeeded));

        TimeSpan timeLeft = endTime - ServerNow;
        return timeLeft.TotalSeconds > 0 ? timeLeft : TimeSpan.Zero;
    }

    /// <summary>
    /// The process ends this many seconds from now.
    /// </summary>
    public void SetTimeNeeded(int seconds)
    {
        timeNeeded = seconds;
        endTime = ServerNow.AddSeconds(seconds);
        hasEndTime = true;
    }

    public void SetIsAutomatedProcess(bool isAutomated)
    {
        isAutomatedProcess = isAutomated;
    }

    public bool GetIsAutomatedProcess()
    {
        return isAutomatedProcess;
    }

    public int GetBuildingID()
    {
        return buildingId;
    }

    /// <summary>
    /// Null while the building is not loaded (or another village is shown).
    /// </summary>
    public BuildingController GetBuildingController()
    {
        if (GameMaster.Instance == null || GameMaster.Instance.BuildingManager == null)
            return null;
        return GameMaster.Instance.BuildingManager.GetBuilding(buildingId);
    }
}

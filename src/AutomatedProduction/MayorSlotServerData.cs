/*
 * Carries one automated production record as the server sends it and converts it into the general
 * process record used elsewhere.
 */
using System;

namespace AutomatedProduction {
public class MayorSlotServerData {
    public int id = -1;
    public string asset_id = "UNDEFINED";
    public int placed_object_id = -1;
    public DateTime ending_at;
    
    public MayorSlotServerData() { }

    /// <summary>
    /// Copies the fields one to one; ending_at becomes production_ending_at.
    /// </summary>
    public ProcessServerData ToProcessServerData() {
        return new ProcessServerData(){
            id = id,
            placed_object_id = placed_object_id,
            asset_id = asset_id,
            production_ending_at = ending_at,
        };
    }
}
}

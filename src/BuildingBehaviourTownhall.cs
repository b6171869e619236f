/*
 * Drives the townhall clock hands from the current UTC time. OnInit finds both hand transforms and
 * starts the clock unless the building is under construction; in that case OnClaim starts it
 * later. StartClock calls Tick at once and then every 60 seconds.
 */
using UnityEngine;

public class BuildingBehaviourTownhall : BuildingBehaviour 
{
    private Transform watchHandHour;
    private Transform watchHandMinute;

    public override void OnInit(BuildingController b) {
        base.OnInit(b);

        watchHandHour = building.transform.Find("mdl/mdl/mdl_BuildingProp_Townhall_Clock/mdl_buildingProp_Townhall_Clock_Pointer01");
        watchHandMinute = building.transform.Find("mdl/mdl/mdl_BuildingProp_Townhall_Clock/mdl_buildingProp_Townhall_Clock_Pointer02");
        
        if(!building.IsUnderConstruction) {
            StartClock();
        }
    }

    public override void OnClaim() {
        StartClock();
    }

    private void StartClock()
    {
        if(watchHandHour != null && watchHandMinute != null)
        {
            // Tick is looked up by name, so renaming the method stops the clock.
            InvokeRepeating("Tick", 0f, 60f);
        }else
        {
            Debug.LogWarning("No Watch Hands on Townhall found");
        }
    }

    private void Tick()
    {  
        //HOUR HAND (partly modulo 12 operation)
        //--------------------------------------
        float hour = (float)(System.DateTime.UtcNow.Hour * 60 + System.DateTime.UtcNow.Minute) / 60;
        // Example at 14:30 UTC: hour is 870 / 60 = 14.5, so the angle is 360 - (435 + 180) = -255
        // degrees.
        float dayAngleHour = 360 - ((hour * 30) + 180);//180° for because of modulo 12 operation (12 Hour time vs 24 Hour time) + 360° for a nicer calculation direction
        watchHandHour.transform.rotation = Quaternion.Euler(dayAngleHour, 0, 0);
        //--------------------------------------
        
        //MINUTE HAND
        //--------------------------------------
        float dayAngleMinute = 360 - (6 * (float)System.DateTime.UtcNow.Minute);//+ 360° for a nicer calculation direction
        // Each minute turns the hand 6 degrees about x, so 30 minutes gives 360 - 180 = 180
        // degrees.
        watchHandMinute.transform.rotation = Quaternion.Euler(dayAngleMinute, 0, 0);
        //--------------------------------------
    }
}

/*
 * Festival building data that counts down to an end time read from the building info and shows the
 * tip when it is reached. OnStart and Restart start a per-tick task that calls the onTick listener
 * until the end time passes.
 */
using System;

namespace Base
{
public sealed class FestivalBuildingData : BuildingData
{
    private long endTime;
    private Task task;
    public Action onTick;

    public FestivalBuildingData( Building b, BuildingInfo info )
        : base( b, info )
    {
        BJDebug.LogCG( this, JsonUtility.ToString( this.InfoJson ) );
        // Without info data endTime stays 0, so CollectEnable is true for any non-negative current
        // time and OnStart starts no task.
        if ( !this.InfoJson.IsNull() )
        {
            this.endTime = this.InfoJson.Get( "time" ).GetLong();
        }
    }

    public bool CollectEnable
    {
        get
        {
            return GameManager.GetInstance().GetCurrentTime() >= this.endTime;
        }
    }

    public long CountDown
    {
        get
        {
            return this.endTime - GameManager.GetInstance().GetCurrentTime();
        }
    }

    public void OnStart()
    {
        if ( !this.CollectEnable )
        {
            // A running task is reused, so repeated calls do not start a second countdown.
            if ( this.task == null || !this.task.running )
            {
                this.task = this.build.CreateTimeTask( 0, 1, this.OnTick );
                this.task.Start();
            }
        }
    }

    private bool OnTick()
    {
        if ( this.onTick != null )
        {
            this.onTick();
        }
        if ( this.CountDown == 0 )
        {
            this.build.ShowTip( true );
        }
        // The tip is shown on the tick where the remaining time is exactly zero; the callback
        // returns true only while time remains.
        return this.CountDown > 0;
    }

    public void Restart( long time )
    {
        this.endTime = time;
        this.OnStart();
    }
}
}

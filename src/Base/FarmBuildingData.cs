/*
 * Production building data that picks FieldAction or AnimalAction from the building config id. On
 * each tick a field passes the growth phase of the front produce item to its action, while any
 * other farm building shows the tip.
 */
namespace Base
{
public sealed class FarmBuildingData : ProductionBuildingData
{
    private readonly bool isField;

    public FarmBuildingData( Building b, BuildingInfo info )
        : base( b, info )
    {
        isField = ProductionBuilding.IsField( build.config.Id );
    }

    public override void AddAction()
    {
        if ( isField )
        {
            action = ProductionAction.Add<FieldAction>( this );
        }
        else
        {
            action = ProductionAction.Add<AnimalAction>( this );
        }
    }

    protected override void OnTickCallback()
    {
        base.OnTickCallback();
        if ( isField )
        {
            if ( ProduceQueue.Count > 0 )
            {
                action.OnGrow( ProduceQueue.Peek().resID, GetGrowPhase() );
            }
        }
        else
        {
            this.build.ShowTip( true );
        }
    }

    /// <summary>
    /// The pending back cell is put back on the collect queue before the base fallback runs.
    /// </summary>
    public override void FallBackCollect()
    {
        CollectQueue.Enqueue( backCell );
        base.FallBackCollect();
    }

    // 0 沒熟 , 1半熟 , 2 熟
    public int GetGrowPhase()
    {
        // Anything waiting to be collected counts as ripe. Otherwise ProduceQueue must not be
        // empty, since Peek throws on an empty queue. With ProduceTime 60, CountDown 40 gives 0
        // and CountDown 20 gives 1.
        if ( CollectQueue.Count > 0 )
        {
            return 2;
        }
        if ( ProduceQueue.Peek().endTime <= 0 )
        {
            return 0;
        }
        ResourcesConfig config = ResourcesManager.Instance.GetResourcesConfigById( ProduceQueue.Peek().resID );
        return CountDown > config.ProduceTime * 0.5f ? 0 : 1;
    }
}
}

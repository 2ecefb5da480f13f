/*
 * Production building data that installs a FactoryAction and shows the building's tip after every
 * base tick callback.
 */
namespace Base
{
public sealed class FactoryBuildingData : ProductionBuildingData
{
    public int ResType;

    public FactoryBuildingData( Building b, BuildingInfo info )
        : base( b, info )
    {
    }

    public override void AddAction()
    {
        action = ProductionAction.Add<FactoryAction>( this );
    }

    protected override void OnTickCallback()
    {
        base.OnTickCallback();
        build.ShowTip(true);
    }
}
}

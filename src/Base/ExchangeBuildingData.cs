/*
 * Keeps the exchange building's own sale slots and a list of orders from players identified by
 * gpId. A Cell moves from Lock to Free when unlocked, to OnSale when an item is listed, to SoldOut
 * when a sale message, buy result or expiry marks it, and back to Free when its coins are taken or
 * the listing is cancelled. Init rebuilds the slots from server column data and appends one locked
 * slot after the last unlocked one. Server messages mark slots and other players' orders as sold,
 * and events tell listeners about slot and order changes.
 */
using System;
using System.Collections.Generic;

namespace Base
{
public class ExchangeBuildingData : BuildingData
{
    public class Cell
    {
        /// <summary>
        /// onChange fires on Sell, SoldOut and Free but not on Load; onTakeCoin receives the coins
        /// collected by Take.
        /// </summary>
        public EventNotificationCenter.Callback onChange;
        public EventNotificationCenter.Callback<KnapsackItem> onTakeCoin;

        public Cell()
        {
        }

        public ExchangeState State { get; protected set; }
        public KnapsackItem Item { get; protected set; }
        public int Price { get; protected set; }
        public int ColumnId { get; protected set; }
        /// <summary>
        /// Filled from the listing's expiredTime field; BuySuccess and order lookups match on it.
        /// </summary>
        public long AddTime { get; protected set; }
        /// <summary>
        /// Set only for locked slots made by Create(columnId, diamond), with the value from the
        /// building config's GetDiamondByQueue.
        /// </summary>
        public int Diamond { get; protected set; }

        /// <summary>
        /// The cast to JsonValue picks the other overload with null, which gives a locked slot.
        /// </summary>
        public static Cell Create( int columnId,int diamond )
        {
            var cell = Create( columnId, (JsonValue)null );
            cell.Diamond = diamond;
            return cell;
        }

        public static Cell Create( int columnId, JsonValue json )
        {
            var cell = new Cell();
            cell.ColumnId = columnId;
            if ( json == null )
            {
                cell.State = ExchangeState.Lock;
            }
            else
            {
                cell.Load( json );
            }
            return cell;
        }

        /// <summary>
        /// A null or key-less object means an empty slot. Otherwise a sold flag or an expiredTime
        /// already past gives SoldOut, for example expiredTime 5000 at time 5001; a later expiry
        /// stays OnSale. No change callback fires here.
        /// </summary>
        public void Load( JsonValue json )
        {
            if ( json.IsNull() || json.GetKeys().Length <= 0 )
            {
                State = ExchangeState.Free;
            }
            else
            {
                Price = json.Get( "allPrice" ).GetInt();
                Item = KnapsackItem.Create( json.Get( "resourceId" ).GetInt(), json.Get( "num" ).GetInt() );
                if ( json.Get( "sellFlag" ).GetBoolean() )
                {
                    State = ExchangeState.SoldOut;
                }
                else
                {
                    AddTime = json.Get( "expiredTime" ).GetLong();
                    if ( GameManager.GetInstance().GetCurrentTime() > AddTime )
                    {
                        State = ExchangeState.SoldOut;
                    }
                    else
                    {
                        State = ExchangeState.OnSale;
                    }
                }
            }
        }

        /// <summary>
        /// Reports the price to task events, empties the slot, then hands onTakeCoin an item with
        /// id 101 and a count equal to Price.
        /// </summary>
        public void Take()
        {
            TaskEventManager.Instance.OnExchangeTakeCoin( Price );
            Free();
            if ( onTakeCoin != null )
            {
                onTakeCoin( KnapsackItem.Create( 101, Price ) );
            }
        }

        public void Sell( KnapsackItem item, int price )
        {
            State = ExchangeState.OnSale;
            Item = item;
            Price = price;
            if ( this.onChange != null )
            {
                this.onChange();
            }
        }

        public void SoldOut()
        {
            State = ExchangeState.SoldOut;
            if ( this.onChange != null )
            {
                this.onChange();
            }
        }

        /// <summary>
        /// Cancelling a listing empties the slot.
        /// </summary>
        public void CanelSell()
        {
            Free();
        }

        public void Free()
        {
            State = ExchangeState.Free;
            if ( this.onChange != null )
            {
                this.onChange();
            }
        }
    }

    public event EventNotificationCenter.Callback onCellChange;
    public event EventNotificationCenter.Callback<Cell> onAdd;
    public event EventNotificationCenter.Callback<List<Order>> onRefreshOrder;

    private List<Cell> cellList = new List<Cell>();
    public List<Order> orderList = new List<Order>();

    /// <summary>
    /// CanelSoldDiamond is read from game config once, here.
    /// </summary>
    public ExchangeBuildingData( Building b, BuildingInfo info )
        : base( b, info )
    {
        CanelSoldDiamond = GameConfigValuesManager.Instance.GetIntValue( "canelSold" );
        BJDebug.LogCR( this, JsonUtility.ToString( info.InfoJson ) );
        Init( info.InfoJson.Get( "column" ) );
        MessageManager.Instance.AddListener( MessageProtocol.EXCHANGE_SOLD, OnSoldOut );
        MessageManager.Instance.AddListener( MessageProtocol.EXCHANGE_ORDER_SOLD, OnOrderSoldOut );
    }

    /// <summary>
    /// Enumerates the slots without handing out the list; changing the slots during enumeration
    /// makes the list's enumerator throw.
    /// </summary>
    public IEnumerable<Cell> CellList
    {
        get
        {
            foreach ( var cell in cellList )
            {
                yield return cell;
            }
        }
    }

    public int CanelSoldDiamond { get; private set; }

    /// <summary>
    /// Set by an EXCHANGE_SOLD message and cleared only by Init, so IsCollect stays true until
    /// then.
    /// </summary>
    public bool IsSoldOut { get; private set; }

    public long EndTime { get; private set; }

    /// <summary>
    /// cellList is cleared first, so GetCell here only finds a slot added earlier in this same
    /// loop: a repeated column id reloads that slot instead of adding another.
    /// </summary>
    public void Init( JsonValue json )
    {
        BJDebug.LogCG( JsonUtility.ToString( json ) );
        IsSoldOut = false;
        Cell cell = null;
        int columnId = 0;
        cellList.Clear();
        for ( int i = 0, length = json.GetLength() ; i < length ; i++ )
        {
            columnId = json.Get( i ).Get( "id" ).GetInt();
            cell = GetCell( columnId );
            if ( cell == null )
            {
                cellList.Add( Cell.Create( columnId, json.Get( i ).Get( "waitSellInfo" ) ) );
            }
            else
            {
                cell.Load( json.Get( i ).Get( "waitSellInfo" ) );
            }
        }
        // Slots are kept in column order, so the last entry decides which slot comes next.
        cellList.Sort( ( x, y ) => x.ColumnId.CompareTo( y.ColumnId ) );
        // With no slot at all, no locked slot is appended here.
        Cell last = cellList.Count > 0 ? cellList[cellList.Count - 1] : null;
        // Adds the next locked slot when the highest slot is unlocked and below MaxQueue; for
        // example slots 1 to 3 with MaxQueue 5 add locked slot 4 with GetDiamondByQueue(3).
        if ( last != null && last.ColumnId < build.config.MaxQueue && last.State != ExchangeState.Lock )
        {
            cellList.Add( Cell.Create( last.ColumnId + 1,build.config.GetDiamondByQueue( last.ColumnId ) ) );
        }
        if ( this.onCellChange != null )
        {
            this.onCellChange();
        }
    }

    /// <summary>
    /// Unlocks a locked slot; below MaxQueue a new locked slot follows and onAdd receives it. Calls
    /// for missing or already unlocked slots do nothing.
    /// </summary>
    public void AddExchangeCell( int columnId )
    {
        Cell cell = GetCell( columnId );
        if ( cell != null && cell.State == ExchangeState.Lock )
        {
            cell.Free();
            if ( columnId < build.config.MaxQueue )
            {
                cellList.Add( Cell.Create( columnId + 1,build.config.GetDiamondByQueue(columnId) ) );
                if ( onAdd != null )
                {
                    onAdd( cellList[cellList.Count - 1] );
                }
            }
        }
    }

    /// <summary>
    /// True when the building-wide sold flag is set or any slot is SoldOut.
    /// </summary>
    public bool IsCollect()
    {
        bool flag = IsSoldOut;
        if ( !flag )
        {
            foreach ( var cell in cellList )
            {
                if ( cell.State == ExchangeState.SoldOut )
                {
                    flag = true;
                    break;
                }
            }
        }
        return flag;
    }

    public bool IsBuy()
    {
        bool flag = false;
        foreach ( var cell in cellList )
        {
            if ( cell.State == ExchangeState.OnSale )
            {
                flag = true;
                break;
            }
        }
        return flag;
    }

    /// <summary>
    /// Only SoldOut slots can be collected; each guarded method below ignores calls made in the
    /// wrong state.
    /// </summary>
    public void TakeCoin( int columnId )
    {
        Cell cell = GetCell( columnId );
        if ( cell != null && cell.State == ExchangeState.SoldOut )
        {
            cell.Take();
            this.build.ShowTip(true);
        }
    }

    public void AddSellInfo( int columnId, KnapsackItem sellItem, int price )
    {
        Cell cell = GetCell( columnId );
        if ( cell != null && cell.State == ExchangeState.Free )
        {
            cell.Sell( sellItem, price );
        }
    }

    public void CanelSell( int columnId )
    {
        Cell cell = GetCell( columnId );
        if ( cell != null && cell.State == ExchangeState.OnSale )
        {
            cell.CanelSell();
        }
    }

    public KnapsackItem GetCellItem( int columnId )
    {
        Cell cell = GetCell( columnId );
        if ( cell != null )
        {
            return cell.Item;
        }
        return null;
    }

    public Cell GetCell( int columnId )
    {
        foreach ( var item in cellList )
        {
            if ( item.ColumnId == columnId )
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Replaces all orders; onRefreshOrder gets the live orderList, which the next update clears
    /// and refills.
    /// </summary>
    public void UpdateOrderInfo( long time, JsonValue json )
    {
        this.EndTime = time;
        this.orderList.Clear();
        for ( int i = 0, length = json.GetLength() ; i < length ; i++ )
        {
            this.orderList.Add( new Order( json.Get( i ) ) );
        }
        if ( this.onRefreshOrder != null )
        {
            onRefreshOrder( this.orderList );
        }
    }

    /// <summary>
    /// An order is identified by gpId, column and expiry time together; returns null when none
    /// matches.
    /// </summary>
    public Order GetOrder( string gpId, int columnId, long addTime )
    {
        return orderList.Find( o => o.GpId == gpId && o.ColumnId == columnId && o.AddTime == addTime );
    }

    public void AlreadySold( string sellGpId, int columnId, long addTime, bool tween )
    {
        Order order = GetOrder( sellGpId, columnId, addTime );
        if ( order != null )
        {
            order.AlreadySold( tween );
        }
    }

    /// <summary>
    /// Marks the slot sold without checking its expiry time, and shows the tip even if no slot
    /// matched.
    /// </summary>
    public void BuyNpcSuccess( int columnId )
    {
        foreach ( var cell in cellList )
        {
            if ( cell.ColumnId == columnId )
            {
                if ( cell.State == ExchangeState.OnSale )
                {
                    cell.SoldOut();
                }
            }
        }
        this.build.ShowTip( true );
    }

    /// <summary>
    /// Unlike BuyNpcSuccess, a slot is marked only when its expiry time also matches, so a listing
    /// with a different expiry is left alone.
    /// </summary>
    public void BuySuccess( int columnId, long addTime )
    {
        foreach ( var cell in cellList )
        {
            if ( cell.ColumnId == columnId && cell.AddTime == addTime )
            {
                if ( cell.State == ExchangeState.OnSale )
                {
                    cell.SoldOut();
                }
            }
        }
    }

    /// <summary>
    /// Ignored while visiting. Otherwise the sold flag and tip are set and the named slot moves to
    /// SoldOut.
    /// </summary>
    private void OnSoldOut( JsonValue json )
    {
        BJDebug.LogCG( this, JsonUtility.ToString( json ) );
        if ( !GlobalConfig.isVisitModel )
        {
            this.IsSoldOut = true;
            this.build.ShowTip( true );
            GetCell( json.Get( "columnId" ).GetInt() ).SoldOut();
        }
    }

    /// <summary>
    /// Ignored while visiting and for orders whose gpId is the local player's; a matched order is
    /// marked sold with tween false.
    /// </summary>
    private void OnOrderSoldOut( JsonValue json )
    {
        BJDebug.LogCG( this, JsonUtility.ToString( json ) );
        if ( !GlobalConfig.isVisitModel )
        {
            string gpId = json.Get( "gpId" ).GetString();
            if ( PlayerInfo.GetInstance().GetGpId() != gpId )
            {
                Order order = GetOrder( gpId, json.Get( "columnId" ).GetInt(), json.Get( "time" ).GetLong() );
                if ( order != null )
                {
                    order.AlreadySold( false );
                }
            }
        }
    }

    public override void Clear()
    {
        base.Clear();
        MessageManager.Instance.RemoveListener( MessageProtocol.EXCHANGE_SOLD, OnSoldOut );
        MessageManager.Instance.RemoveListener( MessageProtocol.EXCHANGE_ORDER_SOLD, OnOrderSoldOut );
    }

    public class Order
    {
        public EventNotificationCenter.Callback<bool> onChange;
        public Order( JsonValue json )
        {
            GpId = json.Get( "gpId" ).GetString();
            Price = json.Get( "allPrice" ).GetInt();
            ColumnId = json.Get( "columnId" ).GetInt();
            Item = KnapsackItem.Create( json.Get( "resourceId" ).GetInt(), json.Get( "num" ).GetInt() );
            AddTime = json.Get( "expiredTime" ).GetLong();
            // State comes from the sold flag only; unlike Cell.Load, expiry is not checked.
            bool sold = json.Get( "sellFlag" ).GetBoolean();
            State = sold ? ExchangeState.SoldOut : ExchangeState.OnSale;
        }

        /// <summary>
        /// Builds an order view of a slot; a locked slot appears as Free.
        /// </summary>
        public Order( Cell cell, string gpId )
        {
            if ( cell.State == ExchangeState.Lock )
            {
                this.State = ExchangeState.Free;
            }
            else
            {
                this.State = cell.State;
            }
            GpId = gpId;
            ColumnId = cell.ColumnId;
            Price = cell.Price;
            AddTime = cell.AddTime;
            Item = cell.Item;
        }

        public ExchangeState State { get; protected set; }

        public string GpId { get; protected set; }

        public int ColumnId { get; protected set; }

        public KnapsackItem Item { get; protected set; }

        public int Price { get; protected set; }

        public long AddTime { get; protected set; }

        /// <summary>
        /// Only an OnSale order changes, so repeated calls after the first do nothing.
        /// </summary>
        public void AlreadySold( bool tween )
        {
            if ( State == ExchangeState.OnSale )
            {
                State = ExchangeState.SoldOut;
                if ( onChange != null )
                {
                    onChange( tween );
                }
            }
        }
    }
}
}

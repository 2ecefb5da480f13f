/*
 * Base for the exchange tabs. OnAwake stores the master panel and building data before calling
 * Init, because subclasses read data there. It then calls Close so each tab starts hidden.
 */
using UnityEngine;

namespace Base{
    public abstract class ExchangeTabPanel {
        
        protected ExchangePanelController master{get;private set;}
        protected GameObject infoRoot;

        protected ExchangeBuildingData data{get;private set;}

        public void OnAwake(ExchangePanelController ctrl,LSharpBehavior behavior, ExchangeBuildingData exchangeData){
            master = ctrl;
            data = exchangeData;
            Init(behavior);
            Close();
        }

        protected virtual void Init(LSharpBehavior behavior){

        }

        public abstract void Open();
        public abstract void Close();
        public virtual void Clear(){
            
        }
    }
}

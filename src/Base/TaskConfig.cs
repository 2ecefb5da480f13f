namespace Base
{
    /// <summary>
    /// Base task config with inert defaults that the daily and achievement configs override.
    /// </summary>
    public class TaskConfig
    {
        protected string title;
        /// <summary>
        /// Stays true unless GameTaskManager finds another task naming this one as premise.
        /// </summary>
        public bool IsLast = true;

        public int ID { get; protected set; }

        public RewardInfo Reward { get; protected set; }
        public TaskType TaskType { get; protected set; }
        public TaskInfo Info { get; protected set; }


        /// <summary>
        /// Localised on each read from the title key.
        /// </summary>
        public string Title { get { return LanguageTool.GetText(title); } }


        public virtual bool IsOpen()
        {
            return true;
        }

        public virtual bool IsCompleted()
        {
            return false;
        }

        public virtual int GetCurValue()
        {
            return 0;
        }

        public virtual bool IsSatisfy() {            
            return false;
        }
    }
}

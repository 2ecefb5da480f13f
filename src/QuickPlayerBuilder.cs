/// <summary>
///  guest account builder
/// </summary>
public class QuickPlayerBuilder {
	
	private const string kLoginIDPrefix = "quick_";
	private const string kNamePrefix = "P00";
	
	private string id_;
	private string name_;
	
	public QuickPlayerBuilder(){
		id_ = kLoginIDPrefix + ApplicationManager.GetInstance().GetUniqueId();
        long curTime = BJUtility.GetStandardFileTime();
        // The temporary name is P00 followed by the GetStandardFileTime value. The id does not use
        // the time.
        name_ = kNamePrefix + curTime;
    }

	public string GetID(){
		return id_;
	}
	
	public string GetTempName(){
		return name_;
	}
}

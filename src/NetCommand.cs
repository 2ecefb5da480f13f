/// <summary>
/// Base class for network commands. It holds a command code and a JSON field map, which SetField
/// replaces wholesale and AddField extends one key at a time. Response does nothing and IsUseBinary
/// returns false unless a subclass overrides them.
/// </summary>
public class NetCommand
{
    protected short code_;
    protected JsonValue fieldMap_ = new JsonValue();
    public NetCommand()
    {
    }
    
    public void SetField(JsonValue fields)
    {
        fieldMap_ = fields;
    }
    
    public JsonValue FieldMap
    {
        get { return fieldMap_; }
    }
    
    public void AddField(string key, object value)
    {
        fieldMap_.Add(key, value);
    }
    
    public short GetCommandCode()
    {
        return code_;
    }

    public virtual void Response(string recvStr)
    {

    }

   public virtual bool IsUseBinary()
    {
        return false;
    }
}

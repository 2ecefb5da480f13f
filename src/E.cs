/// <summary>
/// Hands out sequential integer indexes: every read of En.index advances it, so the first read
/// gives 0. E keeps an index, drawn from En or given directly, with a name, and localizes text by
/// that name.
/// </summary>
public class En
{
    private int mIndex = -1;

    public En() { }

    public int index
    {
        get
        {
            this.mIndex++;
            return this.mIndex;
        }
    }
}

public class E
{
    private int index = 0;
    private string name = string.Empty;

    public E(En en, string n)
    {
        this.index = en.index;
        this.name = n;
    }

    public E(int i, string n)
    {
        this.index = i;
        this.name = n;
    }

    public override string ToString()
    {
        return this.name;
    }

    public int ToInt()
    {
        return this.index;
    }

    public string GetText(){
        return LanguageTool.GetText(this.name);
    }
}

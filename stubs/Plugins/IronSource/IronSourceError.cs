// Stand-in for the ironSource SDK's Unity plug-in (not the real SDK): the error an SDK callback
// carries.
public class IronSourceError
{
    private readonly int m_code;
    private readonly string m_description;

    public IronSourceError(int errorCode, string errorDescription)
    {
        m_code = errorCode;
        m_description = errorDescription;
    }

    public int getCode()
    {
        return m_code;
    }

    public int getErrorCode()
    {
        return m_code;
    }

    public string getDescription()
    {
        return m_description;
    }

    public override string ToString()
    {
        return m_code + " : " + m_description;
    }
}

/// <summary>
/// Holds one svn error line: its E-code, its full text and its classified key.
/// </summary>
public class SVNError
{
    public string ErrorCode;
    public string ErrorMessage;
    public SVNErrorKey ErrorKey;
}

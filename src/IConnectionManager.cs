/// <summary>
/// Call takes an XML string and returns a string; GetGroupErrorCode returns an error code as a
/// string.
/// </summary>
public interface IConnectionManager {
    string Call(string xml);
    string GetGroupErrorCode();
}

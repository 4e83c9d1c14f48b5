/// <summary>
/// Four node roles: STUDENT, INSTRUCTOR, REPLAY and NONE.
/// </summary>
public enum TNetworkNode {
    STUDENT, INSTRUCTOR, REPLAY, NONE
}

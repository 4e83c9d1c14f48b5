/// <summary>
/// Receives a notification carrying a type, a readiness flag and an object reference.
/// </summary>
public interface IMetaObserver {
    void metaNotify(System.Type type, bool ready, object reference);
}

/// <summary>
/// Callback that receives the notifying IObservable and an argument object.
/// </summary>
public interface IObserver {
    void notify(IObservable o, object arg);
}
